/*
 * Shows a building as a prize, with its localized name and icon looked up from the building id
 * passed as payload.
 */
using System;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class CollectionPrizeWindow : Window
{
    private Text _prizeName;
    private Image _prizeImage;

    private void Awake()
    {
        _prizeName = transform.Find("PrizeName").GetComponent<Text>();
        _prizeImage = transform.Find("PrizeCircle/PrizeIcon").GetComponent<Image>();
    }

    public override void Init(object payload, System.Action callback)
    {
        base.Init(payload, callback);
        // Unboxing throws unless the payload is a boxed int.
        int buildingId = (int) payload;   
        BuildingConfiguration building = GameConfiguration.GetBuilding(buildingId);
        _prizeName.text = LanguageManager.Instance.GetTextValue(building.name);
        _prizeImage.sprite = GameManager.instance.GetImage(building.IconName);
    }
}
