/*
 * Builds the level-up reward window from the level configuration passed to Init. It gathers bed
 * increases, buildings unlocked at this level, their animals and products, unlocked items and
 * level rewards into one icon-keyed map, then clones a hidden template row for each entry. Init
 * also writes to game state: unwatched building groups, new hero quests and the granted level
 * rewards. Horizontal scrolling is turned on only when there are more than five rows. WindowOpened
 * re-enables scrolling and rebuilds the layout, closeWindow detaches the scrollbar and stops
 * motion, and the arrow methods push the content with a velocity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class LevelUpWindow : Window
{
    private GameObject _levelLabel;

    private GameObject _scrollView;
    private GameObject _scrollBar;

    private GameObject _leftArrow;
    private GameObject _rightArrow;

    private GameObject _scrollViewContent;
    private GameObject _scrollPageExample;
    /// <summary>
    /// Template row cloned once per reward entry in Init.
    /// </summary>
    private GameObject _itemExample;

    private CrossLink _crossLink;

    private bool _scrollEnabled;

    private void Awake()
    {
        _levelLabel = transform.Find("Level").gameObject;

        _scrollView = transform.Find("ScrollView").gameObject;
        _scrollBar = transform.Find("ScrollView/ScrollbarHorizontal").gameObject;

        _leftArrow = transform.Find("ButtonLeft").gameObject;
        _rightArrow = transform.Find("ButtonRight").gameObject;

        _scrollViewContent = transform.Find("ScrollView/Viewport/Content").gameObject;
        _itemExample = transform.Find("ScrollView/Viewport/Content/Item").gameObject;
        // The template stays hidden, so only the clones show, and each clone is activated
        // explicitly.
        _itemExample.SetActive(false);

        _crossLink = transform.Find("CrossLink").GetComponent<CrossLink>();
    }

    public override void Init(object payload, Action callback)
    {
        base.Init(payload, callback);

        SoundPlayer.instance.PlayFanfar();

        // Runs before any new rows are cloned, so it only sees children that existed before this
        // call.
        Helpers.RemoveAllInactiveChildren(_scrollViewContent);

        LevelConfiguration levelConfiguration = (LevelConfiguration) payload;
        _levelLabel.GetComponent<Text>().text = levelConfiguration.id.ToString();

        // Keyed by icon name. Key is the "new" flag and Value is the count shown as "+N". The map
        // grows in step with itemConfigurations: each new key adds exactly one list entry, so the
        // rendering loop pairs them by position.
        Dictionary<string, KeyValuePair<bool, int>> items =
            new Dictionary<string, KeyValuePair<bool, int>>();

        List<object> itemConfigurations =
            new List<object>();

        List<ItemConfiguration> itemRewards =
            Helpers.GetAllItemsWithFieldValueFromList(GameConfiguration.items.list,
                "level", levelConfiguration.id);
        
        List<BuildingConfiguration> buildingRewards = 
            GameConfiguration.buildings.list.Where(building => building.user_level == levelConfiguration.id && building.level == 1).ToList();

        List<LevelRewardConfiguration> levelRewards = 
            Helpers.GetAllItemsWithFieldValueFromList(GameConfiguration.levelRewardConfiguration.list,
                "level_id", levelConfiguration.id);

        // Get Previous Level configuration
        LevelConfiguration prevLevelConfiguration = 
            GameConfiguration.levels.dict[levelConfiguration.id - 1];
        
        // Hardcoded increace beds count
        if (levelConfiguration.max_beds > prevLevelConfiguration.max_beds)
        {
            BuildingConfiguration bedBuilding =
                GameConfiguration.buildings.list.Where(building => building.type == (int) ItemTypeEnum.BED).ToList()[0];
            items[bedBuilding.IconName] =
                new KeyValuePair<bool, int>(true, levelConfiguration.max_beds - prevLevelConfiguration.max_beds);
            itemConfigurations.Add(bedBuilding);
            
            // The check keeps the group type out of the unwatched list twice.
            if (!GameManager.instance.gameState.UnwatchedBuildingGroupTypes.Contains(bedBuilding.group_type))
            {
                GameManager.instance.gameState.UnwatchedBuildingGroupTypes.Add(bedBuilding.group_type);
            }
        }

        foreach (var building in buildingRewards)
        {
            // add hero quest buildings on 3-lvl and upper
            if (building.type == (int) ItemTypeEnum.HEROQUEST && levelConfiguration.id >= 3)
            {
                GameManager.instance.gameState.heroQuests.add(new UserHeroQuest
                {
                    hero_id = HeroConfiguration.HeroReputationToHeroId(OrdersGenerator.GetRandomHeroItemId()),
                    building_id = building.id,
                    is_shown = 0
                });
            }
            
            // HEROQUEST, PRODUCTION and MISSION group types are never marked unwatched here.
            if (!GameManager.instance.gameState.UnwatchedBuildingGroupTypes.Contains(
                    building.group_type) && building.group_type != (int)ItemTypeEnum.HEROQUEST  &&
                building.group_type != (int) ItemTypeEnum.PRODUCTION &&
                building.group_type != (int)ItemTypeEnum.MISSION)
            {
                GameManager.instance.gameState.UnwatchedBuildingGroupTypes.Add(building.group_type);
            }

            // Buildings sharing an icon are shown once, and their animal and product lookup is
            // skipped too.
            if (items.ContainsKey(building.IconName)) continue;

            items[building.IconName] = new KeyValuePair<bool, int>(true, 0);
            itemConfigurations.Add(building);

            if (building.type != (int) ItemTypeEnum.ANIMAL ||
                !AnimalConfiguration.buildingAnimal.ContainsKey(building.sub_type))
                continue;

            // This is the lowest user_level among all buildings with the same sub_type. If the
            // sub_type first unlocks at level 4, a level-4 building stops here, while a level-7
            // one goes on to list its animal and products.
            int previousBuildingLevel =
                GameConfiguration.buildings.list.Where(buildingConfiguration =>
                        buildingConfiguration.sub_type == building.sub_type)
                    .Min(buildingConfiguration => buildingConfiguration.user_level);

            if (building.user_level <= previousBuildingLevel) continue;

            AnimalConfiguration animalConfiguration =
                GameConfiguration.GetAnimal(AnimalConfiguration.buildingAnimal[building.sub_type]);

            if (!items.ContainsKey(animalConfiguration.IconName))
            {
                items[animalConfiguration.IconName] = new KeyValuePair<bool, int>(true, 0);
                itemConfigurations.Add(animalConfiguration);
            }

            List<AnimalRecipeResultConfiguration> animalResults =
                GameConfiguration.GetAnimalResult(AnimalConfiguration.buildingAnimal[building.sub_type]);
            foreach (AnimalRecipeResultConfiguration animalResult in animalResults)
            {
                // Results with ids below MINIMUM_VALUABLE_ITEM are not listed.
                if (animalResult.item_id < ItemConfiguration.MINIMUM_VALUABLE_ITEM) continue;

                if (!items.ContainsKey(GameConfiguration.GetItem(animalResult.item_id).IconName))
                {
                    items[GameConfiguration.GetItem(animalResult.item_id).IconName] =
                        new KeyValuePair<bool, int>(true, 0);
                    itemConfigurations.Add(GameConfiguration.GetItem(animalResult.item_id));
                }
            }
        }

        foreach (ItemConfiguration itemReward in itemRewards)
        {
            if (!items.ContainsKey(itemReward.IconName))
            {
                items[itemReward.IconName] = new KeyValuePair<bool, int>(true, 0);
                itemConfigurations.Add(itemReward);
            }
            else
            {
                // An item already present keeps its count but is marked new.
                items[itemReward.IconName] = new KeyValuePair<bool, int>(true,
                    items[itemReward.IconName].Value);
            }
        }
        
        foreach (LevelRewardConfiguration levelReward in levelRewards)
        {
            ItemConfiguration itemConfiguration = GameConfiguration.GetItem(levelReward.item_id);

            if (!items.ContainsKey(itemConfiguration.IconName))
            {
                // Level rewards not otherwise listed are not flagged new and show their count. The
                // same item listed twice with counts 2 and 3 ends as (false, 5), shown as "+5".
                items[itemConfiguration.IconName] = new KeyValuePair<bool, int>(false, levelReward.item_count);
                itemConfigurations.Add(itemConfiguration);
            }
            else
            {
                items[itemConfiguration.IconName] = new KeyValuePair<bool, int>(items[itemConfiguration.IconName].Key,
                    items[itemConfiguration.IconName].Value + levelReward.item_count);
            }
        }

        // id indexes itemConfigurations in the same order as the map entries. At the end it equals
        // the row count.
        int id = 0;
        foreach (var item in items)
        {
            GameObject shopItem = Instantiate(_itemExample, _scrollViewContent.transform);
            shopItem.SetActive(true);

            shopItem.GetComponent<Image>().sprite = GameManager.instance.GetImage(item.Key);

            shopItem.GetComponent<ItemWithHint>()
                .Init(itemConfigurations[id], shopItem.GetComponent<RectTransform>());

            if (item.Value.Key)
            {
                // The "LableNew" child is switched both ways, so a stale state from the template
                // cannot carry over.
                shopItem.transform.Find("LableNew").gameObject.SetActive(true);
            }
            else
            {
                shopItem.transform.Find("LableNew").gameObject.SetActive(false);
            }

            if (item.Value.Value > 0)
            {
                shopItem.transform.Find("Text").GetComponent<Text>().text = "+" + item.Value.Value;
            }
            else
            {
                // Zero-count entries hide the label instead of showing "+0".
                shopItem.transform.Find("Text").gameObject.SetActive(false);
            }

            id++;
        }
        
        if (id > 5)//if content more than 5 items then enable horizontal scroll
        {
            _scrollEnabled = true;
            _scrollView.GetComponent<ScrollRect>().enabled = true;
            (_scrollView.transform as RectTransform).sizeDelta = new Vector2(600,
                (_scrollView.transform as RectTransform).sizeDelta.y);
            _scrollBar.SetActive(true);
            _leftArrow.SetActive(true);
            _rightArrow.SetActive(true);
        }
        else
        {
            // otherwise disable horizontal scroll and resize scroll content window to fit items count
            _scrollEnabled = false;
            _scrollView.GetComponent<ScrollRect>().enabled = false;
            (_scrollView.transform as RectTransform).sizeDelta =
                new Vector2(130 * items.Count, (_scrollView.transform as RectTransform).sizeDelta.y);
            _scrollBar.SetActive(false);
            _leftArrow.SetActive(false);
            _rightArrow.SetActive(false);
        }

        // Starts the list at its left edge.
        _scrollView.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0;

        // The rewards are granted after the rows are built, so the counts shown come from the
        // configuration and not from the inventory.
        GameManager.instance.gameState.AddItems(levelRewards, "Unknown");
        AnalyticsProcessor.TrackLevelUp();
    }

    private void Update()
    {
        // While the opening animation runs, the list is held at its left edge.
        if (IsOpening)
            _scrollView.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0;
    }

    public override void closeWindow(bool immediately = false)
    {
        // The scrollbar link, horizontal movement and inertia are cleared before the base close.
        // WindowOpened restores them on the next open.
        _scrollView.GetComponent<ScrollRect>().horizontalScrollbar = null;
        _scrollView.GetComponent<ScrollRect>().horizontal = false;
        _scrollView.GetComponent<ScrollRect>().inertia = false;
        _scrollView.GetComponent<ScrollRect>().StopMovement();
        // Refreshes on-screen counters so they reflect the items added in Init.
        GameManager.instance.GUI.normalMode.UpdateGUICountersToActual();
        base.closeWindow(immediately);
    }

    public override void WindowOpened()
    {
        base.WindowOpened();
        // Re-attaches what closeWindow removed, then resets the position and starts a leftward
        // push.
        _scrollView.GetComponent<ScrollRect>().horizontalScrollbar = _scrollBar.GetComponent<Scrollbar>();
        _scrollView.GetComponent<ScrollRect>().horizontal = true;
        _scrollView.GetComponent<ScrollRect>().inertia = true;
        _scrollView.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0;
        ScrollToLeft();
        
        // fix positon bug after change localization to english (10-end levels)
        LayoutRebuilder.ForceRebuildLayoutImmediate(_scrollView.transform.Find("Viewport/Content") as RectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(_scrollView.transform.Find("Viewport") as RectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(_scrollView.transform as RectTransform);
    }

    public void ScrollToRight()
    {
        // Nudges the position, then gives a leftward content velocity, which reveals the items on
        // the right. Inertia, enabled in WindowOpened, carries the motion on and slows it.
        _scrollView.GetComponent<ScrollRect>().horizontalNormalizedPosition += 0.001f;
        _scrollView.GetComponent<ScrollRect>().velocity = new Vector2(-2000, 0);
    }

    public void ScrollToLeft()
    {
        // The mirror of ScrollToRight: a positive x velocity moves the content right and reveals
        // the items on the left.
        _scrollView.GetComponent<ScrollRect>().horizontalNormalizedPosition -= 0.001f;
        _scrollView.GetComponent<ScrollRect>().velocity = new Vector2(2000, 0);
    }
}
