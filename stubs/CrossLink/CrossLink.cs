// Stand-in for the cross-promotion plugin's CrossLink component (the plugin is not here): the promotion banner of a
// window; Show and Hide do nothing, as nothing is drawn or loaded.
using UnityEngine;

public class CrossLink : MonoBehaviour
{
    public void Show()
    {
    }

    public void Hide()
    {
    }
}
