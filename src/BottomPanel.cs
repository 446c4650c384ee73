using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bottom panel for a building: a row of items (seeds, recipes, mine tools) or the single tool
/// used on crops and animals. An item is dragged over the map: a seed or a tool is swiped over each
/// building of the panel's kind or animal it passes, a recipe, mine tool or clearing tool is taken by
/// the panel's own building; let go, the item goes to the callback the building gave.
/// </summary>
public class BottomPanel : Panel
{
    private const string ITEM_PREFIX = "Item";

    private string _toolName;
    private Action _toolCallback;

    public void Init<T>(Building building, List<T> items, Action<object> callback)
    {
        Init(building);
        RemoveButtons();
        for (int i = 0; i < items.Count; i++)
        {
            T item = items[i];
            AddItem(ITEM_PREFIX + i, over =>
            {
                // The first locked seed or recipe is only shown, as what comes next.
                int level = GameManager.instance.gameState.getUserLevel();
                Building target = over.GetComponentInParent<Building>();
                SeedConfiguration seed = item as SeedConfiguration;
                if (seed != null)
                {
                    if (seed.user_level > level || !(target is BedBuilding)) return false;
                    target.ProcessTouch(true, seed.getSeedItem().image, seed.id);
                    return true;
                }
                RecipeConfiguration recipe = item as RecipeConfiguration;
                return target == building && (recipe == null || recipe.user_level <= level);
            }, () => callback(item));
        }
    }

    public void Init(Building building, string toolName, Action callback)
    {
        Init(building);
        _toolName = toolName;
        _toolCallback = callback;
        RemoveButtons();
        // The clearing tool (the item of the building's finalize cost) is taken by this building only.
        bool clearing = GameConfiguration.GetBuildingFinalizeCost(building.userBuilding.building_id)
            .Exists(cost => cost.item_id.ToString() == toolName);
        AddItem(ITEM_PREFIX + toolName, over =>
        {
            // The tool is for the panel's own kind of building (and the animals in it): others are passed over.
            Animal animal = building is AnimalBuilding ? over.GetComponentInParent<Animal>() : null;
            Building target = over.GetComponentInParent<Building>();
            if (target != null && (clearing ? target != building : target.GetType() != building.GetType())) target = null;
            if (animal != null) animal.OnClick(true, toolName);
            else if (target != null) target.ProcessTouch(true, toolName);
            return animal != null || target != null;
        }, callback);
    }

    /// <summary>Redraws the tool after an animal was fed, so the row matches the animals' state; not
    /// while the tool is being swiped, which lets go of the panel at its end.</summary>
    public void CheckAnimalsButtons()
    {
        if (_toolCallback != null && !GameManager.instance.GUI.AnyGUIElementIsDragged)
        {
            Init(Building, _toolName, _toolCallback);
        }
    }

    private void RemoveButtons()
    {
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            Transform child = transform.GetChild(i);
            if (child.name.StartsWith(ITEM_PREFIX))
            {
                Destroy(child.gameObject);
                child.SetParent(null);
            }
        }
    }

    private void AddItem(string itemName, Func<GameObject, bool> onSwipe, Action onDrop)
    {
        var item = new GameObject(itemName).AddComponent<Draggable>();
        item.transform.SetParent(transform, false);
        item.gameObject.AddComponent<Image>();
        item.onSwipe = onSwipe;
        item.onDrop = onDrop;
    }
}
