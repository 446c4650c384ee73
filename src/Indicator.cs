using UnityEngine;

/// <summary>
/// The mark shown over a building that has something to offer; type says which look it takes.
/// </summary>
public class Indicator : MonoBehaviour
{
	public const int READY_INDICATOR = 0;
	public const int EXCLAMATION_INDICATOR = 1;

	public int type = READY_INDICATOR;
}
