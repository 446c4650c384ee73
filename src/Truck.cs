using System;
using UnityEngine;

/// <summary>
/// The truck that takes sent orders away. An order sent is marked finish = -1 in the save; the
/// truck is away for TRIP_TIME seconds and then waits by the chief house until it is unloaded,
/// which pays the order's reward.
/// </summary>
public class Truck : MonoBehaviour
{
	public const int TRIP_TIME = 10;

	private int _returnTime;
	private bool _isWaiting;
	private Action _onTruckUnload;

	void Awake()
	{
		GameManager.instance.Truck = this;
	}

	/// <summary>
	/// The truck's return changes the orders badge.
	/// </summary>
	void Update()
	{
		if (_isWaiting != IsWaitingForUnLoading() && GameManager.instance.GUI.IsReady)
		{
			GameManager.instance.GUI.UpdateIndicators();
		}
	}

	private UserOrder SentOrder
	{
		get { return GameManager.instance.gameState.ordersHolder.list.Find(order => order.finish == -1); }
	}

	public bool IsWaitingForUnLoading()
	{
		return SentOrder != null && Helpers.GetCurrentTime() >= _returnTime;
	}

	public void SetOnTruckUnload(Action onTruckUnload)
	{
		_onTruckUnload = onTruckUnload;
	}

	public void SendAway(UserOrder order)
	{
		_returnTime = Helpers.GetCurrentTime() + TRIP_TIME;
		SoundPlayer.instance.PlayTruckGo();
		UpdateState();
	}

	/// <summary>
	/// A waiting truck is unloaded; otherwise, unless the orders window asked, the window opens.
	/// </summary>
	public void OnClick(bool fromOrdersWindow)
	{
		if (IsWaitingForUnLoading())
		{
			SoundPlayer.instance.PlayTruckFinish();
			GameManager.instance.gameState.GetOrderReward(SentOrder, transform);
			UpdateState();
			if (_onTruckUnload != null)
			{
				Action onTruckUnload = _onTruckUnload;
				_onTruckUnload = null;
				onTruckUnload();
			}
		}
		else if (!fromOrdersWindow)
		{
			GameManager.instance.GUI.showWindow(MainGUI.WINDOW_ORDERS);
		}
	}

	/// <summary>
	/// A truck waiting to be unloaded keeps its motor running.
	/// </summary>
	public void UpdateState()
	{
		bool isWaiting = IsWaitingForUnLoading();
		if (isWaiting == _isWaiting) return;
		_isWaiting = isWaiting;
		if (isWaiting)
		{
			SoundPlayer.instance.PlayTruckWait();
		}
		else
		{
			SoundPlayer.instance.StopWaitTruck();
		}
	}
}
