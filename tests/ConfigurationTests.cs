using System.Collections.Generic;
using SmartLocalization;
using Xunit;

public class ConfigurationTests
{
    [Fact]
    public void WarehouseCapacityFromTheDataBoundsWhatCanBeCollected()
    {
        GameRun.Start();
        var state = GameRun.State;

        Assert.Equal(50, state.WarehouseMaxCapacity);
        int room = state.WarehouseMaxCapacity - state.GetWarehouseItemsCount();
        int wheat = GameConfiguration.startInventoryConfiguration.list.Find(item => ItemConfiguration.IsWarehouseItem(item.item_id)).item_id;
        Assert.True(state.CanCollect(new List<UserItem> { new UserItem(wheat, room) }));
        Assert.False(state.CanCollect(new List<UserItem> { new UserItem(wheat, room + 1) }));
    }

    [Fact]
    public void ChosenLanguageGivesItsTextsAndIsKeptForTheNextStart()
    {
        GameRun.Start();
        var languageManager = LanguageManager.Instance;
        Assert.Equal("Settings", languageManager.GetTextValue("settings_header"));
        try
        {
            LanguageHelper.SaveLanguage("ru");
            Assert.Equal("Настройки", LanguageManager.Instance.GetTextValue("settings_header"));

            GameRun.Start(keepData: true);
            Assert.Equal("ru", LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
            Assert.Equal("Настройки", LanguageManager.Instance.GetTextValue("settings_header"));
        }
        finally
        {
            LanguageHelper.SaveLanguage("en");
        }
    }
}
