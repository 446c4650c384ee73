using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A short message that floats up over the GUI and removes itself when its animation ends.
/// </summary>
public class AnimTextMessage : MonoBehaviour
{
    private const float LIFETIME = 2f;

    public Text label;

    public string text
    {
        get { return label.text; }
        set { label.text = value; }
    }

    void Start()
    {
        Destroy(gameObject, LIFETIME);
    }
}
