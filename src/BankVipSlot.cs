/*
 * Displays one VIP subscription option. Awake looks up its child widgets by hierarchy path.
 * FillSlot then writes the localized title and description, shows each bonus feature only when its
 * coefficient is positive, and switches between an active check mark and the price block, taking
 * the price from the store product when one is given.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class BankVipSlot : MonoBehaviour
{
    public Text title;
    public Text description;

    public Image icon;

    public GameObject feature1;
    public Text feature1Text;

    public GameObject feature2;
    public Text feature2Text;

    public Text price;
    public Text currency;
    public Text period;

    public GameObject activeMark;
    public Text activeText;

    public GameObject prices;

    void Awake()
    {
        title = transform.Find("Header").GetComponent<Text>();
        description = transform.Find("Subheader").GetComponent<Text>();

        icon = transform.Find("Image").GetComponent<Image>();

        feature1 = transform.Find("Features/Feature1").gameObject;
        feature2 = transform.Find("Features/Feature2").gameObject;

        feature1Text = transform.Find("Features/Feature1/Text1").GetComponent<Text>();
        feature2Text = transform.Find("Features/Feature2/Text1").GetComponent<Text>();

        prices = transform.Find("Prices").gameObject;
        price = transform.Find("Prices/Price/TextPrice").GetComponent<Text>();
        currency = transform.Find("Prices/Price/TextCurrency").GetComponent<Text>();
        period = transform.Find("Prices/Period").GetComponent<Text>();

        activeMark = transform.Find("Check").gameObject;
        activeText = transform.Find("VIP_ActiveText").GetComponent<Text>();
    }

    public void FillSlot(SubscriptionConfiguration subscription, Product product, bool isActive)
    {
        title.text = GameConfiguration.GetTranslation(subscription.name);
        description.text = GameConfiguration.GetTranslation(subscription.description);

        // time_coef becomes a percentage as 100 / time_coef, truncated: a coefficient of 2 shows
        // 50%, and 3 shows 33%. The positive check also keeps the division away from zero.
        if (subscription.time_coef > 0)
        {
            feature1.SetActive(true);

            string bonusTime = (int)(100.0f / subscription.time_coef) + "%";
            feature1Text.text = SmartLocalization.LanguageManager.Instance.GetTextValue("subscribe_bonus_time_desc") + bonusTime;
        }
        else
        {
            feature1.SetActive(false);
        }

        if (subscription.sc_coef > 0)
        {
            feature2.SetActive(true);

            // sc_coef is treated as a multiplier and shown as the extra over 100%: 1.25 gives 125
            // - 100 = 25%, and 1.0 gives 0%.
            string bonusPercent = (int)(subscription.sc_coef * 100.0f - 100) + "%";
            feature2Text.text = SmartLocalization.LanguageManager.Instance.GetTextValue("subscribe_bonus_sc_desc") + bonusPercent;
        }
        else
        {
            feature2.SetActive(false);
        }

        // An active subscription hides the prices and shows the check mark and active text. The
        // inactive branch restores the opposite state, so the slot can be refilled either way.
        if (isActive)
        {
            activeMark.SetActive(true);

            prices.SetActive(false);

            activeText.gameObject.SetActive(true);
        }
        else
        {
            activeMark.SetActive(false);

            prices.SetActive(true);

            activeText.gameObject.SetActive(false);

            // A store product supplies a localized price that includes its currency, so the
            // separate currency label is hidden.
            if (product != null)
            {
                price.text = product.metadata.localizedPriceString;
                currency.gameObject.SetActive(false);
            }
            else
            {
                 price.text = "empty";
                 currency.text = "$";
            }

            // The period label is the subscription duration followed by the localized
            // event_timer_dd text, with a leading space.
            period.text = string.Format(" {0} {1}", subscription.duration, SmartLocalization.LanguageManager.Instance.GetTextValue("event_timer_dd"));
        }
    }
}
