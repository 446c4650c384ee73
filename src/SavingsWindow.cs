using System;
using Facebook.Unity;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Offered when the Facebook account being linked already holds a save on the server: the payload is the
/// server's answer, {"saves": [this device's, the account's]}, each with its experience and coins. The picked
/// save becomes this device's and is linked; another device's save is loaded and the farm is built again.
/// The callback runs once the choice is made, before the flag that marks the account as ever linked.
/// </summary>
public class SavingsWindow : Window
{
    public Text deviceLevel;
    public Text deviceCoins;
    public Button deviceButton;
    public Text facebookLevel;
    public Text facebookCoins;
    public Button facebookButton;

    public override void Init(object payload, Action callback)
    {
        base.Init(payload, callback);

        var saves = ((JSONObject)payload)["saves"];
        ShowSave(saves[0], deviceLevel, deviceCoins, deviceButton, callback);
        ShowSave(saves[1], facebookLevel, facebookCoins, facebookButton, callback);
    }

    private void ShowSave(JSONObject save, Text level, Text coins, Button pick, Action callback)
    {
        level.text = GameManager.instance.alwaysMyGameState.getUserLevel((int)save["exp"].i).ToString();
        coins.text = save["money"].i.ToString();
        pick.onClick.RemoveAllListeners();
        pick.onClick.AddListener(() => Pick(save, callback));
    }

    private void Pick(JSONObject save, Action callback)
    {
        string saveName = save["save_name"].str;
        GameManager.instance.ServerActions.PickSave(saveName, (handler) =>
        {
            bool otherSave = saveName != DeviceIdentifier.DeviceId;
            if (otherSave)
            {
                GameManager.instance.LoadGameState(handler.text);
                GameManager.instance.InitializationIsDone = false;
            }
            GameState state = GameManager.instance.alwaysMyGameState;
            state.FacebookIdIsSet = true;
            SaveHolder.instance.UserDBId = save["id"].i;
            SaveHolder.instance.UserFBId = Convert.ToInt64(AccessToken.CurrentAccessToken.UserId);
            if (callback != null) callback();
            state.FacebookIdEverSet = true;
            closeWindow(true);
            if (otherSave)
            {
                SceneManager.LoadScene(Preloader.MAIN_SCENE);
            }
        });
    }
}
