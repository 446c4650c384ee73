using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The edit-mode buttons. A building bought in the shop can be placed or discarded; a building
/// already on the map can be placed, rotated or moved to storage.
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
        SetButton(storageButton, !gui.editFromShop, gui.HideToStorage);
        SetButton(discardButton, gui.editFromShop, gui.DiscardBuilding);
    }

    private static void SetButton(Button button, bool visible, UnityEngine.Events.UnityAction action)
    {
        button.gameObject.SetActive(visible);
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(action);
    }
}
