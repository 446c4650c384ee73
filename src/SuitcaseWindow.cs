/*
 * Shows the crystal suitcase deal: the crystal count out of MAX_CRYSTALS, a progress bar, a lock,
 * the price on both buy buttons and a countdown. Init draws the window once through UpdateWindow.
 * Update closes the window as soon as the deal stops being active and otherwise redraws the timer.
 * BuySuitcase closes the window, sends the current crystal count to analytics and then starts the
 * purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using ProgressBar;

public class SuitcaseWindow : Window
{
    public Text timerLabel;
    public Button buyButton;
    public Text buyButtonLabel;
    public Button buyButtonDisabled;
    public Text buyButtonDisabledLabel;
    public Text countLabel;
    public GameObject lockImage;
    public ProgressBarBehaviour progress;

    int previousTime;

    public override void Init(object payload, Action callback)
    {
        base.Init(payload, callback);
        UpdateWindow();
    }

	void Update ()
    {
        // Checked before the timer, so an inactive deal closes the window without touching the
        // label.
        if (!GameManager.instance.gameState.suitcaseSuperdeal.IsActive)
        {
            closeWindow ();
            return;
        }
        var remain = GameManager.instance.gameState.suitcaseSuperdeal.TimeRemain;
        if (remain != previousTime)
        {
            timerLabel.text = Helpers.SecondsToDDHHMMSS(remain);
        }
	}

    public void UpdateWindow()
    {
        var sd = GameManager.instance.gameState.suitcaseSuperdeal;

        // For example, 3 crystals with a maximum of 10 reads 3/10.
        countLabel.text = sd.CrystalsCount + "/" + SuitcaseSuperdeal.MAX_CRYSTALS;

        // The lock's final state is set further down by the CanBuyCrystals branch, which overrides
        // this line.
        lockImage.gameObject.SetActive( sd.CrystalsCount < SuitcaseSuperdeal.MIN_CRYSTALS_TO_BUY );
        Debug.Log("Crystals percent "+(float)sd.CrystalsCount / SuitcaseSuperdeal.MAX_CRYSTALS);
        // The float cast avoids integer division: 3/10 would give 0, while 3f/10 gives 0.3, which
        // becomes 30 on the 0–100 bar.
        progress.SetCurrentValue(100 * ((float)sd.CrystalsCount / SuitcaseSuperdeal.MAX_CRYSTALS));
        var item = GameConfiguration.GetSuitcase();
        var product = GameManager.instance.GetPurchaseProduct(item.id.ToString());
        if (product != null)
        {
            // Both buttons get the same text, so the label is right whichever of them is visible.
            var price = SmartLocalization.LanguageManager.Instance.GetTextValue("general_buy_for") + " " + product.metadata.localizedPriceString;
            buyButtonDisabledLabel.text = price;
            buyButtonLabel.text = price;
        }
        else
        {
            var price = SmartLocalization.LanguageManager.Instance.GetTextValue("general_buy_for") + "empty $";
            buyButtonLabel.text = price;
            buyButtonDisabledLabel.text = price;
        }

        // Only buyButton and lockImage change here; buyButtonDisabled keeps whatever active state
        // it already has.
        if (sd.CanBuyCrystals)
        {
            buyButton.gameObject.SetActive(true);
            lockImage.SetActive(false);
        }
        else
        {
            buyButton.gameObject.SetActive(false);
            lockImage.SetActive(true);
        }
    }

    public void BuySuitcase()
    {
        // The pack is read before the window closes, and the analytics call sends the crystal
        // count held at the moment of the click.
        ItemPackConfiguration pack = GameConfiguration.GetSuitcase();
        closeWindow(false);

        AnalyticsProcessor.TrackSuitcase (GameManager.instance.gameState.suitcaseSuperdeal.CrystalsCount);

        if(GameManager.instance.StoreController != null)
        {
            GameManager.instance.StoreController.InitiatePurchase(pack.id.ToString());
        }
    }
}
