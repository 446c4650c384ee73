using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The edit-mode buttons. A building bought in the shop can be placed or discarded; a building
/// already on the map can be placed, rotated or, if the shop can give it back, moved to storage.
/// </summary>
public class EditModeGUI : MonoBehaviour
{
    public Button applyButton;
    public Button rotateButton;
    public Button storageButton;
    public Button discardButton;

    public void SetEditButtons()
    {
        MainGUI gui = GameManager.instance.GUI;

        SetButton(applyButton, true, () => gui.ApplyBuilding());
        SetButton(rotateButton, !gui.editFromShop, GameManager.instance.background.rotateCurrentBuilding);
        Building selected = GameManager.instance.background.currentlySelected;
        SetButton(storageButton, !gui.editFromShop && selected != null && ShopListsSubType(selected.userBuilding.configuration.sub_type), gui.HideToStorage);
        SetButton(discardButton, gui.editFromShop, gui.DiscardBuilding);
    }

    // The shop lists a sub type by a first-level building of it that is sold there.
    private static bool ShopListsSubType(int subType)
    {
        return GameConfiguration.buildings.list.Exists(b => b.level == 1 && b.in_shop != 0 && b.sub_type == subType);
    }

    private static void SetButton(Button button, bool visible, UnityEngine.Events.UnityAction action)
    {
        button.gameObject.SetActive(visible);
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(action);
    }
}
