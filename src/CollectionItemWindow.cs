/*
 * Shows a collection item with its translated name, description and icon, headed by the region and
 * room the configuration assigns it to. The payload must be an ItemConfiguration; the cast throws
 * for anything else.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class CollectionItemWindow : Window
{
    private Text _continentCollectionName;
    private Text _itemName;
    private Text _itemDescription;
    private Image _itemImage;
    private Text _date;

    private void Awake()
    {
        _continentCollectionName = transform.Find("ContinentCollectionName").GetComponent<Text>();
        _itemName = transform.Find("ItemName").GetComponent<Text>();
        _itemDescription = transform.Find("ItemDescription").GetComponent<Text>();
        _itemImage = transform.Find("Image").GetComponent<Image>();
        _date = transform.Find("Image/Date").GetComponent<Text>();
        // The date label is always hidden in this window.
        _date.gameObject.SetActive(false);
    }

    public override void Init(object payload, System.Action callback)
    {
        base.Init(payload, callback);
        ItemConfiguration item = (ItemConfiguration) payload;
        int roomId = GameConfiguration.GetRoomForItem(item.id);
        RoomConfiguration room = GameConfiguration.GetRoom(roomId);

        _itemName.text = GameConfiguration.GetTranslation(item.name);
        _itemDescription.text = GameConfiguration.GetTranslation(item.description);
        _itemImage.sprite = GameManager.instance.GetImage(item.IconName);
        // The heading reads "region, room": the region text comes from the localization key that
        // room.Region indexes, and the room name from the game's translations.
        _continentCollectionName.text = string.Format("{0}, {1}", LanguageManager.Instance.GetTextValue(Region.regionsNameKeys[room.Region]),
            GameConfiguration.GetTranslation(room.name));
    }
}
