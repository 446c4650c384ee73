using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelUpTests
{
    [Fact]
    public void ExperienceFlyingInToTheNextLevelFillsTheBarAndShowsTheLevelUpWindow()
    {
        Play.Open();
        var state = GameRun.State;
        int ordersBefore = state.ordersHolder.list.Count;
        var exp = new List<UserItem> { new UserItem(ItemConfiguration.ITEM_EXP, GameConfiguration.levels.dict[2].exp) };
        state.AddItems(exp, "Test");
        FlyingIcon.AnimateIcons(exp, GameManager.instance.GUI.normalMode.transform);

        GameRun.Wait(3);

        Assert.Equal(MainGUI.WINDOW_LEVELUP, GameManager.instance.GUI.CurrentVisibleWindow.name);
        Assert.Equal("2", GameObject.Find("GUI/SafeAreaContainer/NormalModeGUI/ExpProgress/Image/Lable_Level").GetComponent<Text>().text);
        Assert.True(state.ordersHolder.list.Count > ordersBefore, "the new level's larger order board is filled");
    }
}
