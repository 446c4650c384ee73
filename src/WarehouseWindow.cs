/*
 * Shows the warehouse contents as a grid of item icons over rows of shelf images, filtered by one
 * of four tabs, with a capacity bar and a sell panel for a tapped item. Awake finds the child
 * objects by path and wires the tab buttons. Init, SwitchTab, Sell and the capacity upgrade
 * callback all call RedrawItems, which rebuilds the grid from the game state each time. Tapping an
 * icon calls PositionSellPanel, which stores the selected icon, its configuration and a sell count
 * that IncreaseSellCount, DecreaseSellCount and Sell then use, while Update hides the panel once
 * the UI selection moves away from it.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using SmartLocalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class WarehouseWindow : Window
{
    /// <summary>
    /// Tab numbers start at 1: tab n is StorageTabButton n, sits at _tabs[n - 1], and is passed as
    /// is to GetWarehouseItems as the filter.
    /// </summary>
    public const int TabIndexAll = 1;
    public const int TabIndexCrops = 2;
    public const int TabIndexProducts = 3;
    public const int TabIndexMaterials = 4;
    List<Button> _tabs = new List<Button>();
    /// <summary>
    /// -1 means no tab has been chosen yet, and Init then picks TabIndexAll. Any other value is
    /// kept between openings, so Init reopens on the last tab.
    /// </summary>
    int _currentlySelectedTab = -1;
    /// <summary>
    /// Both sprites are read from the scene in Awake, the selected look from tab 1 and the
    /// deselected look from tab 2. SwitchTab restyles only the old and new tabs, so the prefab must
    /// start with tab 1 drawn as selected.
    /// </summary>
    Sprite _selectedTabSprite;
    Sprite _deselectedTabSprite;

    GameObject _scrollRect;
    GameObject _itemsContainer;
    GameObject _shelvesContainer;
    GameObject _exampleItem;
    GameObject _exampleShelf;
    GameObject _capacityProgress;
    GameObject _capacityProgressFiller;
    GameObject _capacityLabel;
    GameObject _sellPanel;
    GameObject _tabName;
    GameObject _indicator;
    CrossLink _crossLink;

    /// <summary>
    /// Set by PositionSellPanel. The icon's name is its item's image name, and Update looks for
    /// that name among the parents of the selected UI object.
    /// </summary>
    GameObject _currentlySelectedItem;
    ItemConfiguration _currentlySelectedItemConfiguration;
    /// <summary>
    /// Starts at half the owned count, rounded up and at least 1. The plus and minus handlers keep
    /// it between 1 and the current owned count.
    /// </summary>
    int _sellingCount;

    void Awake()
    {
        _scrollRect = transform.Find("ScrollView").gameObject;
        _itemsContainer = transform.Find("ScrollView/Viewport/Content/IconsGrid").gameObject;
        _shelvesContainer = transform.Find("ScrollView/Viewport/Content/ShelfsGrid").gameObject;
        // The template icon and shelf are hidden here. RedrawItems clones them and activates each
        // clone.
        _exampleItem = transform.Find("ScrollView/Viewport/Content/IconsGrid/Item").gameObject;
        _exampleItem.SetActive(false);
        _exampleShelf = transform.Find("ScrollView/Viewport/Content/ShelfsGrid/Image").gameObject;
        _exampleShelf.SetActive(false);

        for (int i = 1; i < 5; i++)
        {
            // A copy of the loop variable, so each listener captures its own tab number and not
            // the final value of i.
            var index = i;
            var button = transform.Find("StorageTabs/StorageTabButton" + i).GetComponent<Button>();
            _tabs.Add(button);
            if (i == 1)
            {
                _selectedTabSprite = button.image.sprite;
            }
            else if (i == 2)
            {
                _deselectedTabSprite = button.image.sprite;
            }
            button.onClick.AddListener(() => { SwitchTab(index); });
        }
        _capacityProgress = transform.Find("StorageProgress").gameObject;
        _capacityProgressFiller = transform.Find("StorageProgress/Mask").gameObject;
        _capacityLabel = transform.Find("StorageProgress/Label").gameObject;

        _sellPanel = transform.Find("SellPanel").gameObject;
        _sellPanel.SetActive(false);
        _tabName = transform.Find("ScrollView/Viewport/Content/Header").gameObject;
        _indicator = transform.Find("GreenButtonBig/Indicator").gameObject;

        // Any scroll hides the sell panel, because the panel is placed at a fixed point beside the
        // icon.
        _scrollRect.GetComponent<ScrollRect>().onValueChanged.AddListener((value) =>
        {
            _sellPanel.SetActive(false);
        });
        _crossLink = transform.Find("CrossLink").GetComponent<CrossLink>();
    }

    void Update()
    {
        // The panel closes in three cases: no icon is selected, no UI object is selected, or the
        // selected object has no parent whose name contains the icon's name or SellPanel. Tapping
        // the icon or a button inside the panel keeps it open. The tutorial popup is hidden only
        // when the panel was showing.
        if (_currentlySelectedItem == null || EventSystem.current.currentSelectedGameObject == null || EventSystem.current.currentSelectedGameObject != null &&
            (!Helpers.HasParentWithNameWhichContains(EventSystem.current.currentSelectedGameObject, _currentlySelectedItem.name, true) &&
            !Helpers.HasParentWithNameWhichContains(EventSystem.current.currentSelectedGameObject, "SellPanel", true)))
        {
            if (_sellPanel.activeSelf)
            {
                GameManager.instance.GUI.HideTutorialPopup();
            }
            _sellPanel.SetActive(false);
        }
        // While the window is opening, the list is held at the top every frame.
        if (IsOpening)
        {
            _scrollRect.GetComponent<ScrollRect>().verticalNormalizedPosition = 1.0f;
        }
    }

    public override void Init(object payload, Action callback)
    {
        base.Init(payload, callback);

        if (_currentlySelectedTab == -1)
        {
            _currentlySelectedTab = TabIndexAll;
        }
        RedrawItems();
        SetCapacityProgress();
        UpdateIndicator();
        _crossLink.Show();
    }

    public override void closeWindow(bool immediately = false)
    {
        _crossLink.Hide();
        base.closeWindow(immediately);
    }

    public void IncreaseCapacity()
    {
        // Opens FinalizeWindow for the first warehouse building. The callback handed to it does
        // the upgrade: building_id moves to the next building configuration, then the grid,
        // capacity bar, placed building, capacity achievement (the new specific_1) and upgrade
        // indicator are refreshed.
        GameManager.instance.GUI.showWindow("FinalizeWindow", GameManager.instance.gameState.GetBuildingsByType(Building.WAREHOUSE)[0], () =>
        {
            GameManager.instance.gameState.GetBuildingsByType(Building.WAREHOUSE)[0].building_id++;
            RedrawItems();
            SetCapacityProgress();
            GameManager.instance.location.PlacedBuildings[GameManager.instance.gameState.GetBuildingsByType(Building.WAREHOUSE)[0]].UpdateState();
            var count = GameConfiguration.GetBuilding(GameManager.instance.gameState.GetBuildingsByType(Building.WAREHOUSE)[0].building_id).specific_1;
            GameManager.instance.gameState.achievementCounter.SetCount(AchievementType.WarehouseCapacity, count);
            UpdateIndicator();
            AnalyticsProcessor.TrackWarehouseCapacityIncrease();
        });
    }

    void UpdateIndicator()
    {
        // Index 0 is used throughout the window, so the game state must hold at least one
        // warehouse. The next level's cost is looked up by configuration id + 1.
        var warehouse = GameManager.instance.gameState.GetBuildingsByType(Building.WAREHOUSE)[0];
        var cost = GameConfiguration.GetBuildingCost(warehouse.configuration.id + 1);
        // The last level has no next one, so the window offers no upgrade.
        _indicator.transform.parent.gameObject.SetActive(GameConfiguration.GetNextLevelBuilding(warehouse.configuration) != null);
        // The dot on the upgrade button shows when the player owns the upgrade cost, or when the
        // warehouse is at level 2 and the player is a paying user.
        _indicator.SetActive(GameManager.instance.gameState.HasItems(cost, false) || warehouse.configuration.level == 2 && AdsHelpers.IsPayingUser());
    }

    void SetCapacityProgress()
    {
        // Capacity is the specific_1 field of the current building configuration. Both counts are
        // floats, so 30 of 50 items fills 0.6 of the bar's width and the label reads 30/50.
        float maxCount = GameConfiguration.GetBuilding(GameManager.instance.gameState.GetBuildingsByType(Building.WAREHOUSE)[0].building_id).specific_1;
        float currentCount = GameManager.instance.gameState.GetWarehouseItemsCount();
        _capacityProgressFiller.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0, _capacityProgress.transform.GetComponent<RectTransform>().rect.width * (currentCount / maxCount));
        _capacityLabel.GetComponent<Text>().text = currentCount + "/" + maxCount;


    }

    void SwitchTab(int tabIndex)
    {
        // Clicking the tab that is already active does nothing, so there is no redraw and no
        // scroll reset.
        if (_currentlySelectedTab == tabIndex)
            return;

        // Only two buttons change. The new tab gets the selected sprite at full opacity, and the
        // previous tab gets the deselected sprite at 0.68 alpha. The All tab is tinted through its
        // Text child and the others through their Image child.
        var tabCounter = 1;
        foreach (var button in _tabs)
        {
            if (tabCounter == tabIndex)
            {
                var state = button.spriteState;
                button.image.sprite = _selectedTabSprite;
                state.pressedSprite = _deselectedTabSprite;
                if (tabCounter == TabIndexAll)
                {
                    button.transform.Find("Text").GetComponent<Text>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                }
                else
                {
                    button.transform.Find("Image").GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                }
            }
            else if (_currentlySelectedTab == tabCounter)
            {
                var state = button.spriteState;
                button.image.sprite = _deselectedTabSprite;
                state.pressedSprite = _selectedTabSprite;
                if (tabCounter == TabIndexAll)
                {
                    button.transform.Find("Text").GetComponent<Text>().color = new Color(1.0f, 1.0f, 1.0f, 0.68f);
                }
                else
                {
                    button.transform.Find("Image").GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0.68f);
                }
            }
            tabCounter++;
        }
        _currentlySelectedTab = tabIndex;
        RedrawItems();
        _scrollRect.GetComponent<ScrollRect>().verticalNormalizedPosition = 1.0f;
    }

    void RedrawItems()
    {
        // The header text comes from localisation keys. A tab value outside the four cases leaves
        // the header as it was.
        switch (_currentlySelectedTab)
        {
            case TabIndexAll:
                _tabName.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue("storage_window_types_item_all");
                break;
            case TabIndexCrops:
                _tabName.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue("storage_window_types_item_crops");
                break;
            case TabIndexMaterials:
                _tabName.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue("storage_window_types_item_materials");
                break;
            case TabIndexProducts:
                _tabName.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue("storage_window_types_item_products");
                break;
        }
        var items = GameManager.instance.gameState.GetWarehouseItems(_currentlySelectedTab);
        Helpers.RemoveAllInactiveChildren(_itemsContainer);
        Helpers.RemoveAllInactiveChildren(_shelvesContainer);
        for (var i = 0; i < items.Count; i++)
        {
            var newItem = Instantiate(_exampleItem, _itemsContainer.transform);
            newItem.SetActive(true);
            newItem.GetComponent<Image>().sprite = GameManager.instance.GetImage(GameConfiguration.GetItem(items[i].item_id).IconName);
            newItem.transform.Find("Text").GetComponent<Text>().text = items[i].item_count.ToString();

            // Super items get no click listener, so they can never be opened in the sell panel.
            if (items[i].Configuration.item_type != ItemConfiguration.ITEM_TYPE_SUPER_ITEM)
            {
                // j copies i so that each listener reads its own entry of items.
                var j = i;
                newItem.GetComponent<Button>().onClick.AddListener(() =>
                {
                    PositionSellPanel(newItem, GameConfiguration.GetItem(items[j].item_id));
                });
            }
            // The name Update matches against when it decides whether the sell panel stays open.
            newItem.name = GameConfiguration.GetItem(items[i].item_id).image;
        }
        // One shelf for each row of five icons, never fewer than two: 0 to 10 items give 2
        // shelves, 11 give 3, 23 give 5.
        var shelvesCount = Mathf.Max(2, Mathf.CeilToInt(items.Count / 5.0f));
        for (var i = 0; i < shelvesCount; i++)
        {
            var newShelf = Instantiate(_exampleShelf, _shelvesContainer.transform);
            newShelf.SetActive(true);
        }
    }

    public void PositionSellPanel(GameObject item, ItemConfiguration itemConfiguration)
    {
        _sellPanel.SetActive(true);
        // Icons whose sibling index is a multiple of five get the panel with its right edge (pivot
        // x 1) at the icon's left middle and the right arrow showing. All other icons get its left
        // edge at the icon's right middle with the left arrow showing.
        if (item.transform.GetSiblingIndex() % 5 == 0)
        {
            _sellPanel.transform.Find("ArrowLeft").gameObject.SetActive(false);
            _sellPanel.transform.Find("ArrowRight").gameObject.SetActive(true);
            _sellPanel.GetComponent<RectTransform>().pivot = new Vector2(1, _sellPanel.GetComponent<RectTransform>().pivot.y);
            var v = new Vector3[4];
            item.transform.GetComponent<RectTransform>().GetLocalCorners(v);
            // Local corners run bottom-left, top-left, top-right, bottom-right, so (v[2].y +
            // v[3].y) / 2 is the icon's vertical middle. Adding localPosition moves the point into
            // grid space before it is converted to window space.
            var target = new Vector3(v[0].x, (v[2].y + v[3].y) / 2.0f, v[0].z);
            var pos = Helpers.ConvertLocalGUIPointInObjectToOtherObject(item.transform.parent, target + item.transform.localPosition, gameObject);
            _sellPanel.transform.localPosition = pos;
        }
        else
        {
            _sellPanel.transform.Find("ArrowLeft").gameObject.SetActive(true);
            _sellPanel.transform.Find("ArrowRight").gameObject.SetActive(false);
            _sellPanel.GetComponent<RectTransform>().pivot = new Vector2(0, _sellPanel.GetComponent<RectTransform>().pivot.y);
            var v = new Vector3[4];
            item.transform.GetComponent<RectTransform>().GetLocalCorners(v);
            var target = new Vector3(v[2].x, (v[2].y + v[3].y) / 2.0f, v[0].z);
            var pos = Helpers.ConvertLocalGUIPointInObjectToOtherObject(item.transform.parent, target + item.transform.localPosition, gameObject);
            _sellPanel.transform.localPosition = pos;
        }

        // The default count is half the owned amount, rounded up and at least 1: 7 owned gives 4,
        // and 1 or 0 gives 1.
        _sellingCount = Mathf.Max(1, Mathf.CeilToInt(GameManager.instance.gameState.getItemCount(itemConfiguration.id, false) / 2.0f));
        _currentlySelectedItemConfiguration = itemConfiguration;
        _currentlySelectedItem = item;
        UpdateSellPanelInfo();
        // The tutorial engine runs after the selection is stored and the panel shows the new item.
        GameManager.instance.TutorialEngine.Process();
    }

    public void IncreaseSellCount()
    {
        // Capped at the current owned count, so with 5 owned and 5 chosen the count stays at 5.
        _sellingCount = Mathf.Min(GameManager.instance.gameState.getItemCount(_currentlySelectedItemConfiguration.id, false), _sellingCount + 1);
        UpdateSellPanelInfo();
    }

    public void DecreaseSellCount()
    {
        _sellingCount = Mathf.Max(1, _sellingCount - 1);
        UpdateSellPanelInfo();
    }

    void UpdateSellPanelInfo()
    {
        _sellPanel.transform.Find("CountText").GetComponent<Text>().text = _sellingCount.ToString();
        _sellPanel.transform.Find("HeadingText").GetComponent<Text>().text = GameConfiguration.GetTranslation(_currentlySelectedItemConfiguration.name);
        // The button shows the total coins: a sell_price of 12 with 4 units shows 48.
        _sellPanel.transform.Find("GreenButton/Count").GetComponent<Text>().text = (_currentlySelectedItemConfiguration.sell_price * _sellingCount).ToString();
        // Layouts are rebuilt from the children up to GreenButton, so the button fits the new
        // text.
        LayoutRebuilder.ForceRebuildLayoutImmediate(_sellPanel.transform.Find("GreenButton/HeadingText") as RectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(_sellPanel.transform.Find("GreenButton/Image") as RectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(_sellPanel.transform.Find("GreenButton/Text") as RectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(_sellPanel.transform.Find("GreenButton/Count") as RectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(_sellPanel.transform.Find("GreenButton") as RectTransform);
        GameManager.instance.GUI.HideTutorialPopup();
    }

    public void Sell()
    {
        // A zero total sells nothing and leaves the panel open.
        if (_currentlySelectedItemConfiguration.sell_price * _sellingCount == 0) return;
        // Coins are added before the items leave the warehouse. The flying coins start at the
        // tapped icon, before RedrawItems rebuilds the grid.
        var rewards = new List<ItemWithCount>() { new ItemWithCount() { item_id = GameConfiguration.COINS, item_count = (_currentlySelectedItemConfiguration.sell_price * _sellingCount) } };
        GameManager.instance.gameState.AddItems(rewards, "Warehouse", 0, false);

        FlyingIcon.AnimateIcons(rewards, _currentlySelectedItem.transform);

        GameManager.instance.gameState.decreaseWarehouse(_currentlySelectedItemConfiguration.id, _sellingCount, false);
        _sellPanel.SetActive(false);
        RedrawItems();
        SetCapacityProgress();
        GameManager.instance.GUI.HideTutorialPopup();
    }
}
