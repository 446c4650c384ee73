using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bottom panel for a building: a row of items (seeds, recipes, mine tools) or the single tool
/// used on crops and animals. Pressing an item stands for dragging it onto the building: a seed or
/// a tool is swiped over the building, then the item goes to the callback the building gave.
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
            AddButton(ITEM_PREFIX + i, () =>
            {
                // The first locked seed or recipe is only shown, as what comes next.
                int level = GameManager.instance.gameState.getUserLevel();
                SeedConfiguration seed = item as SeedConfiguration;
                if (seed != null)
                {
                    if (seed.user_level > level) return;
                    building.ProcessTouch(true, seed.getSeedItem().image, seed.id);
                }
                RecipeConfiguration recipe = item as RecipeConfiguration;
                if (recipe != null && recipe.user_level > level) return;
                callback(item);
            });
        }
    }

    public void Init(Building building, string toolName, Action callback)
    {
        Init(building);
        _toolName = toolName;
        _toolCallback = callback;
        RemoveButtons();
        AddButton(ITEM_PREFIX + toolName, () =>
        {
            building.ProcessTouch(true, toolName);
            callback();
        });
    }

    /// <summary>Redraws the tool after an animal was fed, so the row matches the animals' state.</summary>
    public void CheckAnimalsButtons()
    {
        if (_toolCallback != null)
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

    private void AddButton(string buttonName, Action onPress)
    {
        var button = new GameObject(buttonName).AddComponent<Button>();
        button.transform.SetParent(transform, false);
        button.onClick.AddListener(() => onPress());
    }
}
