/*
 * Shop pack row, classified by action_type: 0 is a bank pack, 5 through 9 are special offers, and
 * 10 is a suitcase. IsBought checks the pack's id against the game state's list of bought special
 * offers.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ItemPackConfiguration : BaseIdClass
{
	public int action_type;
	public int duration;
	public int cooldown;
	public int priority;
	public string google_id;
	public string apple_id;
	public string name;
	public string desc;

	/// <summary>
	/// The set of action_type values that IsSpecialOffer treats as special offers.
	/// </summary>
	private List<int> specialOffers = new List<int>{ 5, 6, 7, 8, 9};

	public bool IsBought
	{
		get
		{
			return GameManager.instance.gameState.boughtSpecialOffers.Contains(id);
		}
	}

	public bool IsSpecialOffer
	{
		get
		{
			return specialOffers.IndexOf(action_type) != -1;
		}
	}

	public bool IsBankPack
	{
		get
		{
			return action_type == 0;
		}
	}

    public bool IsSuitcase
    {
        get
        {
            return action_type == 10;
        }
    }
}
