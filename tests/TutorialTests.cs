/*
 * UI tests walk the tutorial comix windows, finding each by its path under the GUI object and
 * pressing their buttons through the statically imported Play helpers. Every test takes the daily
 * bonus first, and the first comix is checked to be absent before that. The tests cover the
 * four-comix sequence, the exit window during a comix, and resuming or staying finished after a
 * restart.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class TutorialTests
{
    static bool Shown(string comix)
    {
        // GameObject.Find returns only active objects, so a hidden comix counts as not shown.
        return GameObject.Find("GUI/" + comix) != null;
    }

    static void Close(string comix)
    {
        Press(GameObject.Find("GUI/" + comix + "/closeButton").GetComponent<Button>());
    }

    static void TakeDailyBonus()
    {
        Press(GameObject.Find("GUI/DailyBonusWindow/takeButton").GetComponent<Button>());
        GameRun.Frames(3);
    }

    [Fact]
    public void NewGameShowsTheFourComixInTurnAndThenEndsTheTutorial()
    {
        GameRun.Start();
        var engine = GameManager.instance.TutorialEngine;
        Assert.False(Shown(MainGUI.COMIX_0));

        TakeDailyBonus();
        Assert.True(engine.HasWorkingTutorials);
        Assert.True(Shown(MainGUI.COMIX_0));
        Assert.Equal(MainGUI.COMIX_0, engine.ClickableGuiElement.name);
        Assert.True(engine.EverythingIsBlocked);
        // While everything is blocked, pressing shop must not open the shop window.
        Press(GameManager.instance.GUI.normalMode.shopButton);
        Assert.False(GameManager.instance.GUI.IsWindowVisible(MainGUI.WINDOW_SHOP));

        Close(MainGUI.COMIX_0);
        Assert.True(engine.IsQuestCompleted("Tutorial_00"));
        // Comix 1 to 3 each appear once the previous one closes, with normal mode hidden.
        foreach (string comix in new[] { MainGUI.COMIX_1, MainGUI.COMIX_2, MainGUI.COMIX_3 })
        {
            Assert.True(Shown(comix));
            Assert.False(GameManager.instance.GUI.normalMode.gameObject.activeSelf);
            Close(comix);
        }

        Assert.False(GameManager.instance.TutorialIsActive);
        Assert.False(engine.EverythingIsBlocked);
        Assert.True(engine.IsQuestCompleted("Tutorial_27"));
        Assert.True(GameManager.instance.GUI.normalMode.gameObject.activeSelf);
    }

    [Fact]
    public void ExitWindowAnswersDuringAComixThatStaysWhenThePlayerStays()
    {
        GameRun.Start();
        TakeDailyBonus();
        // Escape opens the exit window; cancel must close it and leave the comix up, while ok must
        // request quit.
        Player.Key(KeyCode.Escape);
        GameRun.Wait(1);
        Press(MainGUI.WINDOW_EXIT, "cancelButton");
        Assert.False(Gui.IsWindowVisible(MainGUI.WINDOW_EXIT));
        Assert.True(Shown(MainGUI.COMIX_0));

        Player.Key(KeyCode.Escape);
        GameRun.Wait(1);
        Press(MainGUI.WINDOW_EXIT, "okButton");
        Assert.True(Application.QuitRequested);
    }

    [Fact]
    public void TutorialGoesOnFromTheComixOnScreenAfterARestartAndStaysDoneOnceFinished()
    {
        GameRun.Start();
        TakeDailyBonus();
        Close(MainGUI.COMIX_0);
        Assert.True(Shown(MainGUI.COMIX_1));
        // The pause broadcast comes before the restart, and the restored game must keep
        // Tutorial_00 done and show comix 1 again.
        PlayerLoop.Broadcast("OnApplicationPause", true);

        GameRun.Start(keepData: true);
        Assert.True(GameManager.instance.TutorialEngine.IsQuestCompleted("Tutorial_00"));
        Assert.True(Shown(MainGUI.COMIX_1));

        // Once all tutorials are finished, a restart must show neither the tutorial nor comix 1.
        GameManager.instance.TutorialEngine.FinishAllTutorials();
        PlayerLoop.Broadcast("OnApplicationPause", true);
        GameRun.Start(keepData: true);
        Assert.False(GameManager.instance.TutorialIsActive);
        Assert.False(Shown(MainGUI.COMIX_1));
    }
}
