using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game the way the player does (game server, scene builders, first scene), each run in
/// a data folder of its own, and runs frames on the virtual clock.
/// </summary>
public static class GameRun
{
    public static string DataFolder { get; private set; }

    public static void NewDataFolder()
    {
        DataFolder = Path.Combine(Path.GetTempPath(), "farmgame-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataFolder);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataFolder);
    }

    /// <summary>Starts the program anew; keepData starts it again on the last run's data.</summary>
    public static void Start(bool keepData = false)
    {
        Launch(keepData);
        for (int i = 0; i < 300 && !AtFarm; i++)
        {
            // A first start waits for the terms of use: the player presses Accept.
            GameObject accept = GameObject.Find(TermsAccept);
            if (accept != null)
                Player.Tap(accept);
            PlayerLoop.RunFrame();
        }
        Assert.True(AtFarm, "the game did not reach the farm");
        Frames(5);
    }

    public const string TermsAccept = "ResourceFetcher/" + MainGUI.WINDOW_TERMS_OF_USE + "/Accept";

    /// <summary>Loads the first scene, as the program does, and runs no frame.</summary>
    public static void Launch(bool keepData = false)
    {
        // The program that ran before ends: the game server keeps its clock.
        GameServer.Server.Stop();
        PlayerLoop.Reset();
        // A new process starts with the game's statics as declared; one a run can leave set mid-flight.
        FlyingIcon.ExpForNewLevelIsFlying = false;
        if (!keepData || DataFolder == null)
            NewDataFolder();
        GameServer.Server.Install();
        SceneManager.SceneBuilder = Scenes.Build;
        SceneManager.LoadScene("ResourceFetcher");
    }

    public static bool AtFarm
    {
        get { return GameManager.instance != null && GameManager.instance.GUI != null && GameManager.instance.IsReady; }
    }

    public static GameState State
    {
        get { return GameManager.instance.gameState; }
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            PlayerLoop.RunFrame();
    }

    public static void Wait(float seconds)
    {
        PlayerLoop.Advance(seconds);
    }
}
