// Stand-in for the cross-promotion plugin's CrossLink component (the plugin is not here): the promotion banner of a
// window; Show and Hide only keep whether it is shown, nothing is drawn or loaded.
using UnityEngine;

public class CrossLink : MonoBehaviour
{
    bool shown;

    public void Show()
    {
        shown = true;
    }

    public void Hide()
    {
        shown = false;
    }
}
