using UnityEngine;

/// <summary>
/// A GUI item the player drags over the map (a seed, feed or tool swiped over buildings); it goes
/// back to where it started when the drag ends or is cut short.
/// </summary>
public class Draggable : MonoBehaviour
{
	private Vector3 _startPosition;

	void Awake()
	{
		_startPosition = transform.localPosition;
	}

	public void ResetDragable()
	{
		transform.localPosition = _startPosition;
		if (GameManager.instance.GUI.CurrentDraggable == this)
		{
			GameManager.instance.GUI.CurrentDraggable = null;
			GameManager.instance.GUI.AnyGUIElementIsDragged = false;
		}
	}
}
