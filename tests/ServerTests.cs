/*
 * Checks the game against its local game server: saves uploaded and brought back, the choice
 * between a local and a server save, promo codes, and requests retried after a failed connection.
 * Tests reach the server through the game's own UI and wait a few frames for answers; the server's
 * data lives in GameServer.ServerStore, which a test can edit before acting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using SmartLocalization;
using UnityEngine;
using Xunit;

public class ServerTests
{
    /// <summary>Enters a code in the settings window's promo field and presses its activate button.</summary>
    static ErrorWindow EnterPromo(string code)
    {
        Player.Type(Play.OpenSettings().promoInput.gameObject, code);
        Play.Press(MainGUI.WINDOW_SETTINGS, "PromoButton");
        // Five frames let the request reach the server and its answer open the error window, which
        // shows the promo result.
        GameRun.Frames(5);
        var answer = GameManager.instance.GUI.GetWindow(MainGUI.WINDOW_ERROR);
        Assert.True(answer.activeSelf);
        return answer.GetComponent<ErrorWindow>();
    }

    static int Coins
    {
        get { return GameRun.State.getItemCount(ItemConfiguration.ITEM_MONEY); }
    }

    /// <summary>Changes and saves the farm, drops the local save and starts again: the server's copy comes back.</summary>
    internal static void AssertSaveComesBackFromTheServer()
    {
        StateTests.ChangeFarmAndSave();
        string saved = StateTests.Farm(GameRun.State);

        // Only the local save file goes, so the farm that comes back at the restart can only come
        // from the server.
        File.Delete(Path.Combine(Application.persistentDataPath, GameState.SAVE_NAME));
        GameRun.Start(keepData: true);

        Assert.Equal(saved, StateTests.Farm(GameRun.State));
    }

    [Fact]
    public void SaveUploadedBySaveGameStateComesBackFromTheServer()
    {
        GameRun.Start();
        AssertSaveComesBackFromTheServer();
    }

    [Fact]
    public void ServerSaveWithMoreExperienceWinsOverTheLocalOne()
    {
        GameRun.Start();
        StateTests.ChangeFarmAndSave();
        // The 10 experience points go only into the copy sent to the server, so the server copy is
        // the one with more experience.
        GameRun.State.AddItems(new List<UserItem> { new UserItem(Constants.EXP_ID, 10) }, "Test");
        GameManager.instance.ServerActions.SendSaveToServer(GameRun.State.GetSerialized(), downloadHandler => { });
        GameRun.Frames(5);

        GameRun.Start(keepData: true);

        Assert.Equal(10, GameRun.State.getItemCount(Constants.EXP_ID));
    }

    [Fact]
    public void UnknownPromoCodeIsRefused()
    {
        GameRun.Start();
        string before = StateTests.Farm(GameRun.State);

        var answer = EnterPromo("NOSUCHCODE");
        Assert.Equal(LanguageManager.Instance.GetTextValue("promocode_check_desc_wrong"), answer.line2.text);
        Play.Press(answer.okButton);
        GameRun.Frames(5);

        // A refused code leaves the farm exactly as before.
        Assert.Equal(before, StateTests.Farm(GameRun.State));
    }

    [Fact]
    public void RequestThatCouldNotConnectIsSentAgainBeforeOnesAddedWhileItWaits()
    {
        GameRun.Start();
        // The game server cannot be reached: no URL is served.
        Environment.SetEnvironmentVariable("GAME_SERVER_URLS", ";");
        try
        {
            Player.Type(Play.OpenSettings().promoInput.gameObject, "NOSUCHCODE");
            Play.Press(MainGUI.WINDOW_SETTINGS, "PromoButton");
            // The player leaves the game a moment: it saves to the server too.
            PlayerLoop.Broadcast("OnApplicationPause", true);
        }
        finally
        {
            // The variable is cleared in finally so later tests reach the server again.
            Environment.SetEnvironmentVariable("GAME_SERVER_URLS", null);
        }
        // Once the server is back a second passes; the answer shown is the promo's, so the promo
        // request was resent ahead of the save added while it waited.
        GameRun.Wait(1);

        var answer = GameManager.instance.GUI.GetWindow(MainGUI.WINDOW_ERROR);
        Assert.True(answer.activeSelf);
        Assert.Equal(LanguageManager.Instance.GetTextValue("promocode_check_desc_wrong"), answer.GetComponent<ErrorWindow>().line2.text);
    }

    [Fact]
    public void StoredPromoCodeRewardsWhenItsAnswerIsDismissed()
    {
        GameRun.Start();
        var store = GameServer.ServerStore.Load();
        // A code with '&' reaches the server whole.
        store.PromoCodes.Add(JsonNode.Parse("{\"code\":\"gift&go\",\"reward\":[{\"item_id\":2,\"item_count\":30}]}"));
        store.Save();

        // The stored code is lowercase and is entered in capitals, and it still matches.
        var answer = EnterPromo("GIFT&GO");
        Assert.Equal(LanguageManager.Instance.GetTextValue("promocode_check_desc_succes"), answer.line2.text);
        // The answer alone pays nothing; the 30 of the reward arrive only when OK is pressed.
        Assert.Equal(100, Coins);
        Play.Press(answer.okButton);
        GameRun.Frames(5);
        Assert.Equal(130, Coins);
    }
}
