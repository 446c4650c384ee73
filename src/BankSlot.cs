/*
 * Fills one bank slot: a gold or crystal picture chosen by tab, the pack amount and currency name,
 * and the price. When a store product is given, its localized price string is used; otherwise the
 * configured cost is shown with "$". During the x2 crystal action a badge shows the doubled amount
 * and the original is struck through. During the 25 action for this item a "+N free" line appears.
 * Child text sizes change, so the layouts are rebuilt last.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using SmartLocalization;
using SmartLocalization.Editor;

public class BankSlot : MonoBehaviour
{
	public int slotNumber;

	private GameObject _moneyImage;
	private GameObject _crystalImage;

	private Text _productCountText;
	private Text _productNameText;

	private Text _priceCountText;
	private Text _priceCurrencyText;

	private GameObject _actionBadge;
	private Text _actionCountText;

    private GameObject _crossing;

	private GameObject _priceContainer;
	private GameObject _productContainer;

    private Text _productBonusText;

	private void Awake()
	{
		// slotNumber picks the picture children by name, so it must be set before Awake; slot 2
		// looks for ImageGold2 and ImageCrystal2.
		_moneyImage = transform.Find("ImageGold" + slotNumber).gameObject;
		_crystalImage = transform.Find("ImageCrystal" + slotNumber).gameObject;

		_productCountText = transform.Find("Result/GeneralResult/TextCount").GetComponent<Text>();
	    _crossing = transform.Find("Result/GeneralResult/TextCount/Crossing").gameObject;
		_productNameText = transform.Find("Result/GeneralResult/TextCurrency").GetComponent<Text>();

		_priceCountText = transform.Find("Price/TextCount").GetComponent<Text>();
		_priceCurrencyText = transform.Find("Price/TextCurrency").GetComponent<Text>();

		_actionBadge = transform.Find("SaleLabel").gameObject;
		_actionCountText = transform.Find("SaleLabel/Text").GetComponent<Text>();

		_priceContainer = transform.Find("Price").gameObject;
		_productContainer = transform.Find("Result/GeneralResult").gameObject;

        _productBonusText = transform.Find("Result/BonusResult").GetComponent<Text>();
	}

	public void SetSlot(int tab, Product product, ItemPackCostConfiguration itemPacksCost, ItemPackResultConfiguration itemPacksResult)
	{
		//visibility
		_moneyImage.SetActive(tab == BankWindow.TAB_GOLD);
		_crystalImage.SetActive(tab == BankWindow.TAB_CRYSTALS);

		//product count
		_productCountText.text = itemPacksResult.item_count.ToString();
		// Every item other than money is labelled as crystals.
		_productNameText.text = itemPacksResult.item_id != ItemConfiguration.ITEM_MONEY ? LanguageManager.Instance.GetTextValue("bank_count_crystal") : LanguageManager.Instance.GetTextValue("bank_count_coins");

		if(product != null)
		{
			_priceCountText.text = product.metadata.localizedPriceString;
			// The localized price string carries its own currency, so the separate currency text
			// is hidden.
			_priceCurrencyText.gameObject.SetActive(false);
		}
		else
		{
			_priceCountText.text = itemPacksCost.item_count.ToString();
			_priceCurrencyText.text = "$";
		}

		//action
		if (GameManager.instance.HasBankX2Action() && tab == BankWindow.TAB_CRYSTALS)
		{
			_actionBadge.SetActive(true);
		    _crossing.SetActive(true);
			// A pack of 100 crystals shows 200 on the badge, with the crossing over the original
			// 100.
			_actionCountText.text = (itemPacksResult.item_count * 2).ToString();
		}
		else 
        {
			_actionBadge.SetActive(false);
		    _crossing.SetActive(false);
		}
        
        //bonus
        if (GameManager.instance.IsRunning25Action(itemPacksResult.item_id))
        {
            _productBonusText.gameObject.SetActive(true);
            // Rounds up: 10 items give 2.5, shown as +3.
            var bonus = (int)Mathf.Ceil(itemPacksResult.item_count * 0.25f);
            _productBonusText.text = "+" + bonus + " " + LanguageManager.Instance.GetTextValue("general_free2").ToLower();
        }
        else
        {
            _productBonusText.gameObject.SetActive(false);
        }
        
        //align containers
		LayoutRebuilder.ForceRebuildLayoutImmediate(_productCountText.transform as RectTransform);
		LayoutRebuilder.ForceRebuildLayoutImmediate(_productNameText.transform as RectTransform);
		LayoutRebuilder.ForceRebuildLayoutImmediate(_productContainer.transform as RectTransform);

		LayoutRebuilder.ForceRebuildLayoutImmediate(_priceCountText.transform as RectTransform);
		LayoutRebuilder.ForceRebuildLayoutImmediate(_priceCurrencyText.transform as RectTransform);
		LayoutRebuilder.ForceRebuildLayoutImmediate(_priceContainer.transform as RectTransform);
        
	    LayoutRebuilder.ForceRebuildLayoutImmediate(_productBonusText.transform as RectTransform);
	}
}
