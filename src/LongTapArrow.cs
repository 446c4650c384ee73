using UnityEngine;

/// <summary>
/// The arrow the GUI shows while a long tap is held over a building.
/// </summary>
public class LongTapArrow : MonoBehaviour
{
}
