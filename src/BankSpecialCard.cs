/*
 * Renders one special-offer card. Awake finds the child objects by fixed hierarchy paths and
 * registers the four item slots and the action-type icons. FillOfferInfo then redraws the card
 * from an item pack and an optional store product. A bought pack collapses to the done marker;
 * otherwise up to four pack results fill the item slots through FillItem. The price area shows
 * either the store's localized price or a cost read from configuration. Awake must run before
 * FillOfferInfo, since every field FillOfferInfo writes is assigned there.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using SmartLocalization;
using UnityEngine.Purchasing;

public class BankSpecialCard : MonoBehaviour
{
    /// <summary>
    /// Number of item slots. The loop in FillOfferInfo indexes itemObjects up to this bound, so it
    /// must not exceed the four slots Awake adds.
    /// </summary>
    private const int MAX_PACK_RESULT = 4;

    public Text header;
    public Text subheader;
    public GameObject items;
    public GameObject itemsRow1;
    public GameObject itemsRow2;
    public GameObject item1;
    public GameObject item2;
    public GameObject item3;
    public GameObject item4;
    public GameObject price;
    public Text priceText;
    public Text currencyText;
    public GameObject crossing;
    public GameObject priceNew;
    public Text priceNewText;
    public Text currencyNewText;
    public GameObject done;

    /// <summary>
    /// Item slots in display order. Indexes 0-1 sit in the first row and 2-3 in the second, which
    /// is what the row visibility checks in FillOfferInfo assume.
    /// </summary>
    public List<GameObject> itemObjects = new List<GameObject>();
    /// <summary>
    /// Icon objects keyed by pack action_type. FillOfferInfo activates only the one whose key
    /// equals the pack's action_type, so a pack with an unlisted action type shows no icon.
    /// </summary>
    public Dictionary<int, GameObject> icons = new Dictionary<int, GameObject>();

    void Awake()
    {
        header = transform.Find("Header").GetComponent<Text>();
        subheader = transform.Find("Subheader").GetComponent<Text>();
        itemsRow1 = transform.Find("Items/IconsRow1").gameObject;
        itemsRow2 = transform.Find("Items/IconsRow2").gameObject;
        item1 = transform.Find("Items/IconsRow1/Item1").gameObject;
        itemObjects.Add(item1);
        item2 = transform.Find("Items/IconsRow1/Item2").gameObject;
        itemObjects.Add(item2);
        item3 = transform.Find("Items/IconsRow2/Item3").gameObject;
        itemObjects.Add(item3);
        item4 = transform.Find("Items/IconsRow2/Item4").gameObject;
        itemObjects.Add(item4);
        price = transform.Find("Price").gameObject;
        priceText = transform.Find("Price/TextPrice").GetComponent<Text>();
        currencyText = transform.Find("Price/TextCurrency").GetComponent<Text>();
        crossing = transform.Find("Price/Crossing").gameObject;
        priceNew = transform.Find("PriceNew").gameObject;
        priceNewText = transform.Find("PriceNew/TextPrice").GetComponent<Text>();
        currencyNewText = transform.Find("PriceNew/TextCurrency").GetComponent<Text>();
        items = transform.Find("Items").gameObject;
        done = transform.Find("Done").gameObject;

        icons.Add(7, transform.Find("icons/s_bank_icon_vip_ill1").gameObject);
        icons.Add(5, transform.Find("icons/s_bank_icon_vip_ill2").gameObject);
        icons.Add(6, transform.Find("icons/s_bank_icon_vip_ill3").gameObject);

        icons.Add(9, transform.Find("icons/s_bank_icon_vip_ill4").gameObject);
        icons.Add(8, transform.Find("icons/s_bank_icon_vip_ill5").gameObject);
    }

    public void FillOfferInfo(ItemPackConfiguration packConfiguration, Product product)
    {
        header.text = GameConfiguration.GetTranslation(packConfiguration.name);
        subheader.text = GameConfiguration.GetTranslation(packConfiguration.desc);

        foreach(int actionType in icons.Keys)
        {
            icons[actionType].SetActive(actionType == packConfiguration.action_type);
        }

        // A bought pack hides items and both prices and shows only the done marker; the other
        // branch restores the opposite state, so a card can be refilled either way.
        if (packConfiguration.IsBought == true)
        {
            items.SetActive(false);
            price.SetActive(false);
            priceNew.SetActive(false);
            done.SetActive(true);
        }
        else
        {
            items.SetActive(true);
            price.SetActive(true);
            priceNew.SetActive(true);
            done.SetActive(false);

            List<ItemPackResultConfiguration> packResults = GameConfiguration.GetItemPackResultConfigurations(packConfiguration.id);
            // Row 1 appears for one or more results and row 2 from three. With three results, row
            // 2 shows Item3 while the loop below hides Item4.
            itemsRow1.SetActive(packResults.Count > 0);
            itemsRow2.SetActive(packResults.Count > 2);

            for (int i = 0; i < MAX_PACK_RESULT; i++)
            {
                GameObject item = itemObjects[i];
                item.SetActive(i < packResults.Count);

                if (i < packResults.Count)
                {
                    FillItem(item, packResults[i]);
                }
            }

            // With a store product, the struck-through old price shows the first result's
            // coef_money as a whole percentage: 1.5 becomes 150%, and 0.333 truncates to 33%. The
            // new price uses the store's localized string, which carries its own currency, so the
            // separate currency label is hidden.
            if (product != null)
            {
                currencyNewText.gameObject.SetActive(false);

                priceText.text = (int)(packResults[0].coef_money * 100.0f) + "%";
                priceNewText.text = product.metadata.localizedPriceString;
            }
            else
            {
                currencyNewText.gameObject.SetActive(true);
                currencyText.gameObject.SetActive(true);

                ItemPackCostConfiguration itemPackCost = GameConfiguration.GetItemPackCostConfiguration(packConfiguration.id);
                priceNewText.text = itemPackCost.item_count.ToString();
                currencyText.text = "$";
                currencyNewText.text = "$";
            }  
        }
    }

    /// <summary>
    /// Sets the slot's image from the icon name in the item configuration and its TextCount label
    /// to the result's item count. The slot object needs an Image component and a TextCount child.
    /// </summary>
    private void FillItem(GameObject itemObject, ItemPackResultConfiguration packResult)
    {
        Image itemImage = itemObject.GetComponent<Image>();
        Text textCount = itemObject.transform.Find("TextCount").GetComponent<Text>();

        ItemConfiguration itemConfiguration = GameConfiguration.GetItem(packResult.item_id);

        itemImage.sprite = GameManager.instance.GetImage(itemConfiguration.IconName);
        textCount.text = packResult.item_count.ToString();
    }
}
