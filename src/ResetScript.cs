/*
 * Debug and cheat actions, each a public method that can be invoked on its own. resetGame deletes
 * the local save file, sets GameManager's shouldReset flag and sends a GET asking the server to
 * delete the save, then quits the application once that request completes. The other methods grant
 * experience, coins or diamonds through gameState.AddItems and animate them, set the typhoon timer
 * to the current time, or schedule a notification.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResetScript : MonoBehaviour {

    /// <summary>
    /// Stops a second resetGame call from starting another reset coroutine; nothing clears it,
    /// because a completed reset ends in Application.Quit.
    /// </summary>
    bool _isResetting = false;

    public void resetGame ()
    {
        if (_isResetting)
        {
            return;
        }

        _isResetting = true;
        StartCoroutine("resetSave");
    }

    IEnumerator resetSave()
    { 
        Debug.Log("Reset game");
        string path = Application.persistentDataPath + "/gameState.save";

        // The existence check means the log line only appears when a save file was actually
        // present.
        if (System.IO.File.Exists(path))
        {
            Debug.Log("Save has been deleted");
            System.IO.File.Delete(path);
        }

        GameManager.instance.shouldReset = true;

        var parameters = new List<KeyValuePair<string, string>>();
        //device id
        parameters.Add(new KeyValuePair<string, string>("device", DeviceIdentifier.DeviceId));

        //versions
        parameters.Add(new KeyValuePair<string, string>("version", Constants.versionNumber.ToString()));

        parameters.Add(new KeyValuePair<string, string>("action", "delete_save"));

        string getterString = ServerActions.GetServerMainUrl();
        foreach (var parameter in parameters)
        {
            // The first pair gets "?" because the string still equals the base URL, and later
            // pairs get "&", giving base?device=..&version=..&action=delete_save; values are
            // appended without escaping.
            getterString += (getterString == ServerActions.GetServerMainUrl() ? "?" : "&");
            getterString += string.Format("{0}={1}", parameter.Key, parameter.Value);
        }
        UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Get(getterString);

        // The response is never inspected, so the application quits whether the server call
        // succeeded or failed.
        yield return www.Send();
        
        Application.Quit();
    }

    public void skipTutorial() {
        Debug.Log("Skip tutorial");
        GameManager.instance.TutorialEngine.FinishAllTutorials();
    }

    public void Plus1Level() {
        int level = GameManager.instance.gameState.getUserLevel();
        // Experience to add is the threshold of the next level minus current experience; at level
        // 4 with dict[5].exp = 500 and 320 held, 180 is added.
        int exp = GameConfiguration.levels.dict[level+1].exp - GameManager.instance.gameState.getItemCount(ItemConfiguration.ITEM_EXP);
        var userOrderResults = new System.Collections.Generic.List<UserOrderResult>{new UserOrderResult { item_id = ItemConfiguration.ITEM_EXP, item_count = exp}};
        GameManager.instance.gameState.AddItems(userOrderResults);

        FlyingIcon.AnimateIcons(userOrderResults, GameManager.instance.GUI.normalMode.transform);
    }

    public void Plus5Level() {
        int level = GameManager.instance.gameState.getUserLevel();
        // Same calculation aimed at five levels up: with dict[level+5].exp = 2000 and 320 held,
        // 1680 is added.
        int exp = GameConfiguration.levels.dict[level+5].exp - GameManager.instance.gameState.getItemCount(ItemConfiguration.ITEM_EXP);
        var userOrderResults = new System.Collections.Generic.List<UserOrderResult>{new UserOrderResult { item_id = ItemConfiguration.ITEM_EXP, item_count = exp}};
        GameManager.instance.gameState.AddItems(userOrderResults);

        FlyingIcon.AnimateIcons(userOrderResults, GameManager.instance.GUI.normalMode.transform);
    }

    public void PlusCoins() {
        var userOrderResults = new System.Collections.Generic.List<UserOrderResult>{new UserOrderResult { item_id = ItemConfiguration.ITEM_MONEY, item_count = 5000}};
        GameManager.instance.gameState.AddItems(userOrderResults);

        FlyingIcon.AnimateIcons(userOrderResults, GameManager.instance.GUI.normalMode.transform);
    }

    public void PlusDiamonds() {
        var userOrderResults = new System.Collections.Generic.List<UserOrderResult>{new UserOrderResult { item_id = ItemConfiguration.ITEM_DIAMONDS, item_count = 100}};
        GameManager.instance.gameState.AddItems(userOrderResults);

        FlyingIcon.AnimateIcons(userOrderResults, GameManager.instance.GUI.normalMode.transform);
    }

    public void SpeedUpTyphoon() {
        GameManager.instance.gameState.typhoonTimer = Helpers.GetCurrentTime();
    }

    public void SendNotification() {
        // The notification is scheduled 20 units of Helpers.GetCurrentTime after the current time.
        NotificationHelper.CreateNotification(SmartLocalization.LanguageManager.Instance.GetTextValue("notification_title"), 
            SmartLocalization.LanguageManager.Instance.GetTextValue("notification_return_day1"), Helpers.GetCurrentTime() + 20);
    }
}
