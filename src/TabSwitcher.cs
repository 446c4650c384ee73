using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A group of tabs: each tab below the switcher carries its own TabSwitcher with its id. The
/// selected tab's button is made non-interactable, which shows it pressed.
/// </summary>
public class TabSwitcher : MonoBehaviour
{
    public int customTabId;

    public void SelectTab(int tabId)
    {
        foreach (TabSwitcher tab in GetComponentsInChildren<TabSwitcher>(true))
        {
            Button button = tab.GetComponent<Button>();
            if (tab != this && button != null)
            {
                button.interactable = tab.customTabId != tabId;
            }
        }
    }
}
