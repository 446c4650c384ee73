/*
 * Pack result row with two percentage strings. Each is built on first read and then cached, so
 * later changes to coef_money or discount_money are not reflected.
 */
using System;
using UnityEngine;

[Serializable]
public class ItemPackResultConfiguration : ItemWithCount
{
	public int item_pack_id;
	public int item_count1;
	public int item_count2;
	public int item_count3;
	public int min_user_level;
	public int max_user_level;
	public int bonus;
	public float coef_money;
	public float discount_money;
	
	private string _profitString;
	private string _discount;

	public string ProfitString
	{
		get
		{
			// coef_money is a multiplier: 1.25 gives (0.25 × 100) rounded to 25, so "25%".
			return _profitString ?? (_profitString = Mathf.RoundToInt((coef_money - 1) * 100) + "%");
		}
	}

	public string DiscountString
	{
		get
		{
			return _discount ?? (_discount = Mathf.RoundToInt(discount_money) + "%");
		}
	}
}
