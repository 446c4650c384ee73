using System;
using System.Collections.Generic;

/// <summary>
/// The game server's answer to activate_promo: status 0 wrong code, 1 activated, 2 already used, 3 limit
/// reached, 4 expired; reward holds the items of an activated code.
/// </summary>
[Serializable]
public class PromoCodeAnswer
{
	public int status;
	public List<UserOrderResult> reward = new List<UserOrderResult>();
}
