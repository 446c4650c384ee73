/*
 * Checks the start of the game: a new game reaches the farm with no exception written to the error
 * output and with the counters matching the balances, and a first launch waits for the terms of
 * use to be accepted. Console.Error is captured only during the start and restored in finally.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewGameReachesTheFarmWithTheBalancesOnScreen()
    {
        var log = new StringWriter();
        var console = Console.Error;
        Console.SetError(log);
        try
        {
            GameRun.Start();
        }
        finally
        {
            Console.SetError(console);
        }

        // Any "Exception" in the captured output fails the test.
        Assert.DoesNotContain("Exception", log.ToString());
        Assert.True(GameManager.instance.location.PlacedBuildings.Count > 0);
        string normalMode = "GUI/SafeAreaContainer/NormalModeGUI/";
        Assert.Equal(GameRun.State.getItemCount(ItemConfiguration.ITEM_MONEY).ToString(),
            GameObject.Find(normalMode + "CoinsCounter/Text").GetComponent<Text>().text);
        Assert.Equal(GameRun.State.getItemCount(ItemConfiguration.ITEM_DIAMONDS).ToString(),
            GameObject.Find(normalMode + "CrystalsCounter/Text").GetComponent<Text>().text);
        Assert.Equal("1", GameObject.Find(normalMode + "ExpProgress/Image/Lable_Level").GetComponent<Text>().text);
    }

    [Fact]
    public void FirstStartWaitsForTheTermsOfUseAndASecondStartDoesNotShowThem()
    {
        GameRun.Launch();
        GameRun.Frames(100);
        // A hundred frames are not enough to pass the terms screen without a tap.
        Assert.False(GameRun.AtFarm);
        GameObject accept = GameObject.Find(GameRun.TermsAccept);

        Player.Tap(accept);
        GameRun.Frames(100);

        Assert.True(GameRun.AtFarm);
        // Acceptance is kept in PlayerPrefs as terms = 1, so the next launch reaches the farm
        // without a tap.
        Assert.Equal(1, PlayerPrefs.GetInt("terms"));
        GameRun.Launch(keepData: true);
        GameRun.Frames(100);
        Assert.True(GameRun.AtFarm);
    }
}
