using UnityEngine;

/// <summary>
/// The bottom row of GUI buttons; it makes way while a bottom panel or dialog is shown.
/// </summary>
public class BottomButtons : MonoBehaviour
{
    public void Hide()
    {
        SetButtonsActive(false);
    }

    public void Show()
    {
        SetButtonsActive(true);
    }

    private void SetButtonsActive(bool active)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(active);
        }
    }
}
