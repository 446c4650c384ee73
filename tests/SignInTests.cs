/*
 * Checks sign-in with Facebook and Google Play, whose users the game takes in these tests from the
 * FB_USER and GOOGLE_PLAY_USER environment variables. Each test sets its variable before opening
 * the game and clears it in finally, so other tests run signed out. The last test plays a second
 * device by copying the server store into a new data folder.
 */
using System;
using System.IO;
using UnityEngine.UI;
using Xunit;
using static Play;

public class SignInTests
{
    /// <summary>
    /// Pairs of id and name split by semicolons; the first pair, id 1001, is the one linked.
    /// </summary>
    const string FB_USER = "1001:Anna;1002:Boris";

    static int Crystals => GameRun.State.getItemCount(ItemConfiguration.ITEM_DIAMONDS);

    /// <summary>Opens the settings window and presses its Facebook button (Connect or Disconnect).</summary>
    static SettingsWindow PressFacebook()
    {
        var settings = OpenSettings();
        Press(MainGUI.WINDOW_SETTINGS, "FacebookButton");
        // Eight frames let the sign-in or sign-out finish.
        GameRun.Frames(8);
        return settings;
    }

    [Fact]
    public void ConnectLinksTheSettingsUserAndTheFirstLinkGivesFiveCrystalsOnce()
    {
        Environment.SetEnvironmentVariable("FB_USER", FB_USER);
        try
        {
            Open();
            int crystals = Crystals;
            var settings = PressFacebook();
            Assert.True(FacebookHelpers.IsConnected());
            Assert.Equal("Anna", settings.FacebookLoggedUserName.GetComponent<Text>().text);
            // The first link pays 5 crystals, and 1001 is kept as the linked id.
            Assert.Equal(crystals + 5, Crystals);
            Assert.Equal(1001, SaveHolder.instance.UserFBId);

            PressFacebook();
            Assert.False(FacebookHelpers.IsConnected());
            PressFacebook();
            Assert.True(FacebookHelpers.IsConnected());
            // Disconnecting and connecting again pays nothing more.
            Assert.Equal(crystals + 5, Crystals);
        }
        finally
        {
            Environment.SetEnvironmentVariable("FB_USER", null);
        }
    }

    [Fact]
    public void GooglePlaySignInShowsThePlayersNameAndSignOutHidesIt()
    {
        Environment.SetEnvironmentVariable("GOOGLE_PLAY_USER", "Vera");
        try
        {
            Open();
            var settings = OpenSettings();
            Press(settings.GooglePlayLogInButton.GetComponent<Button>());
            Assert.True(settings.GooglePlayLoggedUseName.activeSelf);
            Assert.Equal("Vera", settings.GooglePlayLoggedUseName.GetComponent<Text>().text);

            Press(settings.GooglePlayLogOutButton.GetComponent<Button>());
            Assert.False(settings.GooglePlayLoggedUseName.activeSelf);
            Assert.True(settings.GooglePlayLogInButton.activeSelf);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GOOGLE_PLAY_USER", null);
        }
    }

    [Fact]
    public void ASecondDeviceLinkingTheSameAccountChoosesBetweenTheSavesAndGetsThePickedOne()
    {
        Environment.SetEnvironmentVariable("FB_USER", FB_USER);
        try
        {
            Open();
            PressFacebook();
            StateTests.ChangeFarmAndSave();
            string linkedFarm = StateTests.Farm(GameRun.State);
            string store = Path.Combine(GameRun.DataFolder, GameServer.ServerStore.FILE_NAME);

            GameRun.NewDataFolder();
            // The new folder gets only the server store, so the device starts a new farm while the
            // server knows the linked one.
            File.Copy(store, Path.Combine(GameRun.DataFolder, GameServer.ServerStore.FILE_NAME));
            Open(keepData: true);
            Assert.NotEqual(linkedFarm, StateTests.Farm(GameRun.State));
            PressFacebook();
            var savings = Window<SavingsWindow>(MainGUI.WINDOW_SAVINGS);
            Assert.Equal("100", savings.deviceCoins.text);
            // The savings window compares the device farm's 100 coins with the linked farm's 150.
            Assert.Equal("150", savings.facebookCoins.text);

            Press(savings.facebookButton);
            GameRun.Frames(10);
            Assert.True(GameRun.AtFarm);
            // Picking the Facebook save loads the linked farm and keeps the account connected.
            Assert.Equal(linkedFarm, StateTests.Farm(GameRun.State));
            Assert.True(FacebookHelpers.IsConnected());
        }
        finally
        {
            Environment.SetEnvironmentVariable("FB_USER", null);
        }
    }
}
