/*
 * Shows the player's active purchase offer and starts its purchase. Init looks up the offer's cost
 * and result configuration rows and its store product by the action id, restarts the Spine
 * animation, and fills in the discount, reward count, current price and a derived pre-discount
 * price on children cached by Awake. With no active offer, Init closes the window and Buy does
 * nothing.
 */
using System.Linq;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class ActionWindow : Window {

	private GameObject _animation;
	private GameObject _discountLabel;
	private GameObject _rewardCount;
	private GameObject _buyButtonCost;
	private Text _priceNew;
	private Text _priceOld;

	private UserAction _userAction;

	private void Awake() {
		_animation = transform.Find("Animation").gameObject;
		_discountLabel = transform.Find("DiscountLabel/TextPersents").gameObject;
		_priceOld = transform.Find("PriceOld").GetComponent<Text>();
		_priceNew =transform.Find("Price").GetComponent<Text>();
		_rewardCount = transform.Find("ItemsCount").gameObject;
		_buyButtonCost = transform.Find("GreenButtonBig").gameObject;
	}

	public override void Init(object payload, System.Action callback) {
		base.Init(payload, callback);

		_userAction = GameManager.instance.gameState.GetActiveUserAction();
		if (_userAction == null) {
			closeWindow(true);
			return;
		}
		// Both lookups take the first row whose item_pack_id equals the action id; with no such
		// row, indexing the empty list throws.
		ItemPackCostConfiguration itemPackCost = GameConfiguration.itemPackCostConfiguration.list.Where(itemPackCost => itemPackCost.item_pack_id == _userAction.action_id).ToList()[0];
		ItemPackResultConfiguration itemPackResult = GameConfiguration.itemPackResultConfiguration.list.Where(itemPackResult => itemPackResult.item_pack_id == _userAction.action_id).ToList()[0];
		Product product = GameManager.instance.StoreController != null ? GameManager.instance.StoreController.products.WithID(_userAction.action_id.ToString()) : null;

		_animation.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.ClearTracks();
		_animation.GetComponent<Spine.Unity.SkeletonGraphic>().Skeleton.SetToSetupPose();
		_animation.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.SetAnimation(0, "animation", true);
		_discountLabel.GetComponent<Text>().text = itemPackResult.DiscountString;
		_rewardCount.GetComponent<Text>().text = itemPackResult.item_count.ToString();
		decimal localPrice = product != null ? product.metadata.localizedPrice : (decimal)itemPackCost.item_count; //debug
		string localPriceString = product != null ? product.metadata.localizedPriceString : itemPackCost.item_count + "$"; //debug
		_priceNew.text = localPriceString;
		// discount_money is a percentage off the old price, so the old price is the new one
		// divided by the remaining share: 3.99 at 50 gives 3.99 / 0.5 = 7.98. At 100 the divisor
		// is zero and decimal division throws.
		decimal priceOld = localPrice / (1 - 0.01m * (decimal)itemPackResult.discount_money);
		_priceOld.text = GetPriceStringByExample(priceOld, localPriceString);
		if (product != null) {
			Debug.LogFormat("__ACTION Title: {2}, LocalPrice: {0}, LocalPriceString: {1}", product.metadata.localizedPrice, product.metadata.localizedPriceString, product.metadata.localizedTitle);
		}
	}

	public void Buy() {
		if (_userAction == null) {
			return;
		}
		if (GameManager.instance.StoreController != null) {
			GameManager.instance.StoreController.InitiatePurchase(_userAction.action_id.ToString());
		}
		GameManager.instance.GUI.normalMode.UpdateActionBadge();
	}

	/// <summary>
	/// Formats a price like an example string: the regex strips the number and leaves the currency
	/// text, and the digits after the separator set the rounding. For "$3.99" the currency "$" is
	/// at index 0 and the separator at 2, so ".99" gives 2 digits and 7.98 becomes "$7.98". For
	/// "3,99 €" the currency " €" is at 4 and the separator at 1, so ",99 €" minus " €" minus 1
	/// gives 2 digits, the dot becomes a comma and the currency is appended: "7,98 €".
	/// </summary>
	private string GetPriceStringByExample(decimal price, string examplePriceString) {
		string priceCurrencyPart = Regex.Replace(examplePriceString, @"(\d{1,3}\s)*\d{1,3}[.,]?\d*", string.Empty);
		int priceCurrencyPlace = examplePriceString.IndexOf(priceCurrencyPart);
		int priceSeparatorPlace = Mathf.Max(examplePriceString.IndexOf('.'), examplePriceString.IndexOf(','));
		Debug.LogFormat("__ACTION PbE Example: \"{0}\", Currency: \"{1}\", Place of currency: {2}, Separator: \"{3}\"", examplePriceString, priceCurrencyPart, priceCurrencyPlace, priceSeparatorPlace);
		int priceRoundDigits = priceSeparatorPlace != -1 ? priceCurrencyPlace != 0 ? examplePriceString.Substring(priceSeparatorPlace).Length - examplePriceString.Substring(priceCurrencyPlace).Length - 1 : examplePriceString.Substring(priceSeparatorPlace).Length - 1 : 0;
		string priceString = System.Math.Round(price, priceRoundDigits).ToString(CultureInfo.CurrentCulture);
		if (priceSeparatorPlace != -1) {
			priceString = Regex.Replace(priceString, @"[.,]", examplePriceString[priceSeparatorPlace].ToString());
		}
		return priceCurrencyPlace != 0 ? priceString + priceCurrencyPart : priceCurrencyPart + priceString;
	}
}
