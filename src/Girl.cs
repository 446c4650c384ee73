using UnityEngine;
using DG.Tweening;

/// <summary>
/// The farmer girl walking about the map; she stands still while the map is edited.
/// </summary>
public class Girl : MonoBehaviour
{
	public void StopWalking()
	{
		transform.DOKill();
	}
}
