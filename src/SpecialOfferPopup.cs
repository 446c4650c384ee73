/*
 * Shows an item-pack offer. Awake finds four item cards and three plus signs and appends the cards
 * to items. Init takes an int offer id, marks the offer as shown, fills up to four cards, places
 * plus signs between the visible cards and sets the price label. Update redraws the countdown to
 * NextSpecialOffersTime, and OnBuyPack hands the pack id to the store controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine;

public class SpecialOfferPopup : Window
{
    public GameObject item1; //Item card
    public GameObject item2;
    public GameObject item3;
    public GameObject item4;
    /// <summary>
    /// Init reads items[0] to items[3] as Item1 to Item4; that holds when the list is empty before
    /// Awake appends to it.
    /// </summary>
    public List<GameObject> items;

    public GameObject plus1; //Object "+"
    public GameObject plus2;
    public GameObject plus3;

    public Text description; //Name of pack
    public Text timerLabel;
    public Text price;

    public ItemPackConfiguration pack;

    /// <summary>
    /// Init resets this to 0, so the timer redraws on the first frame unless the remaining time is
    /// exactly 0.
    /// </summary>
    int _previousOfferTime = 0;

    void Awake()
    {
        item1 = transform.Find("ItemsContainer/Item1").gameObject; //Item card
        items.Add(item1);
        item2 = transform.Find("ItemsContainer/Item2").gameObject;
        items.Add(item2);
        item3 = transform.Find("ItemsContainer/Item3").gameObject;
        items.Add(item3);
        item4 = transform.Find("ItemsContainer/Item4").gameObject;
        items.Add(item4);
        plus1 = transform.Find("ItemsContainer/Plus1").gameObject; //Object "+"
        plus2 = transform.Find("ItemsContainer/Plus2").gameObject;
        plus3 = transform.Find("ItemsContainer/Plus3").gameObject;
        description = transform.Find("Text2").GetComponent<Text>();
        timerLabel = transform.Find("Timer/TextTimer").GetComponent<Text>();
        price = transform.Find("GreenButtonBig/Text").GetComponent<Text>();
    }

    void Update()
    {
        var remain = GameManager.instance.NextSpecialOffersTime - Helpers.GetCurrentTime();
        // The countdown redraws only when the second changes, for example once at 60 s left and
        // again at 59. There is no lower bound, so negative values are drawn too.
        if (remain != _previousOfferTime)
        {
            _previousOfferTime = remain;
            timerLabel.text = Helpers.SecondsToHHMMSS(GameManager.instance.NextSpecialOffersTime - Helpers.GetCurrentTime());
        }
    }

    public override void Init(object payload, Action callback)
    {
        base.Init(payload, callback);

        // This is an unboxing cast: the payload must be a boxed int, and any other type throws
        // InvalidCastException.
        int offerId = (int)payload;
        var gameState = GameManager.instance.gameState;
        // The flag is set before the lookup, so it stays set even if the lines after it throw.
        gameState.specialOfferShown = true;

        pack = null;
        _previousOfferTime = 0;
        // offerId must be a key in the dictionary. For a missing key TryGetValue leaves pack null,
        // and the pack.id read on the next line throws.
        GameConfiguration.itemPackConfiguration.dict.TryGetValue(offerId, out pack);

        var itemCards = GameConfiguration.GetItemPackResultConfigurations(pack.id);//все ресурсы в наборе
        description.text = GameConfiguration.GetTranslation(pack.name) + ":";

        // A plus sign appears only between visible cards: with 3 results plus1 and plus2 show and
        // plus3 hides, and a single result shows none.
        plus1.SetActive(itemCards.Count > 1);
        plus2.SetActive(itemCards.Count > 2);
        plus3.SetActive(itemCards.Count > 3);

        // The loop always covers the four card slots. Results past the fourth are not shown, and
        // slots without a result are hidden.
        for (int i = 0; i < 4; i++)
        {
            GameObject itemCard = items[i];
            if (i < itemCards.Count)
            {
                ItemPackResultConfiguration itemResult = itemCards[i];
                itemCard.SetActive(true);
                SetItem (itemCard, itemResult);
            }
            else
            {
                itemCard.SetActive(false);
            }
        }
        // When the store has a product for the pack id, its localized price is used; otherwise the
        // configured cost's item_count is shown followed by a dollar sign.
        var product = GameManager.instance.GetPurchaseProduct(pack.id.ToString());
        if (product != null)
        {
            price.text = SmartLocalization.LanguageManager.Instance.GetTextValue("general_buy_for") + " " + product.metadata.localizedPriceString;
        }
        else
        {
            var cost = GameConfiguration.GetItemPackCostConfiguration(pack.id);
            price.text = SmartLocalization.LanguageManager.Instance.GetTextValue("general_buy_for") + " " + cost.item_count + "$";
        }
    }

    /// <summary>
    /// The card's own Image gets the item's icon, and its child named Text gets the count from the
    /// pack result.
    /// </summary>
    void SetItem( GameObject itemCard, ItemPackResultConfiguration result )
    {
        var itemImage = itemCard.GetComponent<Image>();
        var itemCount = itemCard.transform.Find("Text").GetComponent<Text>();

        ItemConfiguration itemStatic = GameConfiguration.GetItem(result.item_id);
        itemImage.sprite = GameManager.instance.GetImage(itemStatic.IconName);
        itemCount.text = result.item_count.ToString();
    }

    /// <summary>
    /// The purchase starts only when a StoreController exists, but the fanfare plays either way.
    /// </summary>
    public void OnBuyPack()
    {
        var itemCards = GameConfiguration.GetItemPackResultConfigurations(pack.id);
        if(GameManager.instance.StoreController != null)
        {
            GameManager.instance.StoreController.InitiatePurchase(pack.id.ToString());
        }

        SoundPlayer.instance.PlayFanfar ();
    }
}
