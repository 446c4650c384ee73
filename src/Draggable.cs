using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A GUI item the player drags over the map (a seed, feed or tool swiped over buildings): each
/// object it passes over is offered to onSwipe, which says whether it took the swipe; let go after
/// at least one swipe, it runs onDrop. It goes back to where it started when the drag ends or is
/// cut short.
/// </summary>
public class Draggable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public Func<GameObject, bool> onSwipe;
	public Action onDrop;

	private Vector3 _startPosition;
	private GameObject _lastOver;
	private bool _swiped;

	void Awake()
	{
		_startPosition = transform.localPosition;
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		_lastOver = null;
		_swiped = false;
		GameManager.instance.GUI.CurrentDraggable = this;
		GameManager.instance.GUI.AnyGUIElementIsDragged = true;
	}

	public void OnDrag(PointerEventData eventData)
	{
		transform.position = eventData.position;
		GameObject over = eventData.pointerCurrentRaycast.gameObject;
		if (over == null || over == _lastOver) return;
		_lastOver = over;
		_swiped |= onSwipe(over);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		ResetDragable();
		if (_swiped) onDrop();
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
