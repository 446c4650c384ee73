using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Side-bar button of the elevator (see MainGUI.ElevatorButtonClick): shown on the player's own
/// farm once the elevator is built, labelled with its name.
/// </summary>
public class ElevatorIndicator : MonoBehaviour
{
    public Text label;

    public void Check()
    {
        gameObject.SetActive(!GameManager.instance.atFriendsFarm && GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.TYPE_ELEVATOR).Count > 0);
        if (gameObject.activeSelf)
        {
            UpdateLabel();
        }
    }

    /// <summary>Sets the name again, as after a language change.</summary>
    public void UpdateLabel()
    {
        var elevators = GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.TYPE_ELEVATOR);
        if (elevators.Count > 0)
        {
            label.text = GameConfiguration.GetTranslation(elevators[0].configuration.name);
        }
    }
}
