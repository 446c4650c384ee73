/*
 * Both Start and Update are empty, so it does nothing.
 */
using UnityEngine;

public class ShopCardLocked : MonoBehaviour
{
	void Start ()
    {
	
	}
	
	void Update ()
    {
	
	}
}
