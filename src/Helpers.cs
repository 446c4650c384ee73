using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GlobalHelpers
{
	/// <summary>
	/// Time on the server clock, cost rules and small GUI helpers shared by the game's scripts.
	/// </summary>
	public static class Helpers
	{
		public const string TagAnalyticsBuilding = "Building";
		public const string TagAnalyticsCoins = "Coins";
		public const string TagAnalyticsCrystals = "Crystals";

		/// <summary>The placeholder neighbour (the tutorial one) that has no friend record.</summary>
		public const int trash_user_id = -100;

		private static int _startMachineTime = -1;

		#region Time

		/// <summary>
		/// Unix seconds: the last server time plus the time run since it came. Before the server
		/// answers, the machine's time read once at the first call stands in for it.
		/// </summary>
		public static int GetCurrentTime()
		{
			if (GameManager.ServerTime > 0)
			{
				return GameManager.ServerTime + GetUnityTime() - GameManager.UnityTimeCorrection;
			}
			if (_startMachineTime < 0)
			{
				_startMachineTime = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() - GetUnityTime();
			}
			return _startMachineTime + GetUnityTime();
		}

		public static void SetServerTime(int serverTime)
		{
			GameManager.ServerTime = serverTime;
			GameManager.UnityTimeCorrection = GetUnityTime();
		}

		public static int GetUnityTime()
		{
			return (int)Time.realtimeSinceStartup;
		}

		public static long GetCurrentTimeInMilliseconds()
		{
			return GetCurrentTime() * 1000L + (long)((Time.realtimeSinceStartup % 1f) * 1000);
		}

		public static DateTime GetServerDateTime()
		{
			return UnixTimeStampToDateTime(GetCurrentTime());
		}

		/// <summary>Local date and time of a unix time stamp.</summary>
		public static DateTime UnixTimeStampToDateTime(int unixTimeStamp)
		{
			return DateTimeOffset.FromUnixTimeSeconds(unixTimeStamp).LocalDateTime;
		}

		public static int LocalTimeToUnixTime(DateTime localTime)
		{
			return (int)new DateTimeOffset(DateTime.SpecifyKind(localTime, DateTimeKind.Local)).ToUnixTimeSeconds();
		}

		/// <summary>The same day at hours:00:00.</summary>
		public static DateTime SetDateHours(int hours, DateTime date)
		{
			return new DateTime(date.Year, date.Month, date.Day, hours, 0, 0, DateTimeKind.Local);
		}

		/// <summary>Unix time of today's local midnight.</summary>
		public static int GetTodayUnixTime()
		{
			return LocalTimeToUnixTime(GetServerDateTime().Date);
		}

		/// <summary>Unix time of the start of the current hour.</summary>
		public static int GetCurrentHourUnixTime()
		{
			var now = GetServerDateTime();
			return LocalTimeToUnixTime(SetDateHours(now.Hour, now));
		}

		public static string SecondsToHHMMSS(int seconds)
		{
			return SecondsToHH(seconds) + ":" + SecondsToMM(seconds) + ":" + SecondsToSS(seconds);
		}

		/// <summary>"Dd HH:MM:SS"; with hideZeroDays a time under a day shows as HH:MM:SS.</summary>
		public static string SecondsToDDHHMMSS(int seconds, bool hideZeroDays = false)
		{
			seconds = Math.Max(0, seconds);
			int days = seconds / 86400;
			string time = (seconds % 86400 / 3600).ToString("00") + ":" + SecondsToMM(seconds) + ":" + SecondsToSS(seconds);
			return hideZeroDays && days == 0 ? time : days + "d " + time;
		}

		public static string SecondsToHH(int seconds)
		{
			return (Math.Max(0, seconds) / 3600).ToString("00");
		}

		public static string SecondsToMM(int seconds)
		{
			return (Math.Max(0, seconds) % 3600 / 60).ToString("00");
		}

		public static string SecondsToSS(int seconds)
		{
			return (Math.Max(0, seconds) % 60).ToString("00");
		}

		#endregion

		#region Costs and items

		/// <summary>
		/// Crystals to finish a wait now: the coins the level earns in that time
		/// (money_at_hour) turned into crystals at the level's rate (hc_to_sc), at least 1.
		/// </summary>
		public static int GetSpeedUpCost(int seconds)
		{
			if (seconds <= 0)
			{
				return 0;
			}
			LevelConfiguration level = LevelConfiguration.getCurrentLevelConfiguration();
			return Math.Max(1, Mathf.CeilToInt(seconds / 3600f * level.money_at_hour / level.hc_to_sc));
		}

		public static List<UserItem> CrystalsToCost(int count)
		{
			return new List<UserItem> { new UserItem(ItemConfiguration.ITEM_DIAMONDS, count) };
		}

		public static List<UserItem> CoinsToCost(int count)
		{
			return new List<UserItem> { new UserItem(ItemConfiguration.ITEM_MONEY, count) };
		}

		/// <summary>Crystals to buy the items outright: their buy prices, rounded up.</summary>
		public static int GetItemsCost(List<UserItem> items)
		{
			return Math.Max(1, Mathf.CeilToInt(items.Sum(item => GameConfiguration.GetItem(item.item_id).buy_price * item.item_count)));
		}

		/// <summary>The first item that is not a currency or reputation (id 100 and above).</summary>
		public static int GetValuableItemId<T>(List<T> items)
		{
			T item = items.FirstOrDefault(i => ItemId(i) >= ItemConfiguration.MINIMUM_VALUABLE_ITEM);
			return item == null ? 0 : ItemId(item);
		}

		public static int GetValuableItemCount<T>(List<T> items)
		{
			T item = items.FirstOrDefault(i => ItemId(i) >= ItemConfiguration.MINIMUM_VALUABLE_ITEM);
			return item == null ? 0 : Convert.ToInt32(item.GetType().GetField("item_count").GetValue(item));
		}

		public static bool HasItem<T>(List<T> items, int itemId)
		{
			return GetItemWithCount(items, itemId) != null;
		}

		public static T GetItemWithCount<T>(List<T> items, int itemId)
		{
			return items.FirstOrDefault(item => ItemId(item) == itemId);
		}

		/// <summary>The hero whose reputation is among the results, or 0.</summary>
		public static int GetHeroId<T>(List<T> results)
		{
			T result = results.FirstOrDefault(item => ItemConfiguration.IsHeroReputation(ItemId(item)));
			return result == null ? 0 : HeroConfiguration.HeroReputationToHeroId(ItemId(result));
		}

		/// <summary>A key picked at random, each with the chance of its weight among all.</summary>
		public static int GetRandomByWeight(Dictionary<int, float> weights)
		{
			float roll = UnityEngine.Random.Range(0f, weights.Values.Sum());
			foreach (var weight in weights)
			{
				if (roll < weight.Value)
				{
					return weight.Key;
				}
				roll -= weight.Value;
			}
			return weights.Keys.Last();
		}

		public static List<T> GetAllItemsWithFieldValueFromList<T>(List<T> list, string fieldName, int value)
		{
			FieldInfo field = typeof(T).GetField(fieldName);
			return list.Where(item => Convert.ToInt32(field.GetValue(item)) == value).ToList();
		}

		private static int ItemId(object item)
		{
			return Convert.ToInt32(item.GetType().GetField("item_id").GetValue(item));
		}

		#endregion

		#region GUI

		/// <summary>
		/// Clears the shown copies: destroys every active child and keeps the inactive ones, the
		/// hidden templates the copies are made from.
		/// </summary>
		public static void RemoveAllInactiveChildren(GameObject parent)
		{
			for (int i = parent.transform.childCount - 1; i >= 0; i--)
			{
				GameObject child = parent.transform.GetChild(i).gameObject;
				if (child.activeSelf)
				{
					UnityEngine.Object.Destroy(child);
				}
			}
		}

		public static GameObject getChildByName(GameObject parent, string name)
		{
			Transform child = parent.transform.Find(name);
			return child == null ? null : child.gameObject;
		}

		/// <summary>A point given in parent's local space, expressed in target's local space.</summary>
		public static Vector2 ConvertLocalGUIPointInObjectToOtherObject(Transform parent, Vector3 localPoint, GameObject target)
		{
			return target.transform.InverseTransformPoint(parent.TransformPoint(localPoint));
		}

		/// <summary>Whether the object the pointer last pressed is the element or inside it.</summary>
		public static bool CheckIfGUIElementTouched(GameObject element)
		{
			GameObject selected = EventSystem.current == null ? null : EventSystem.current.currentSelectedGameObject;
			return selected != null && selected.transform.IsChildOf(element.transform);
		}

		public static bool HasParentWithNameWhichContains(this GameObject gameObject, string namePart, bool includeSelf = false)
		{
			Transform current = includeSelf ? gameObject.transform : gameObject.transform.parent;
			for (; current != null; current = current.parent)
			{
				if (current.name.Contains(namePart))
				{
					return true;
				}
			}
			return false;
		}

		public static string GetGameObjectPath(GameObject gameObject)
		{
			string path = "/" + gameObject.name;
			for (Transform parent = gameObject.transform.parent; parent != null; parent = parent.parent)
			{
				path = "/" + parent.name + path;
			}
			return path;
		}

		public static bool Vector2Equal(Vector2 a, Vector2 b)
		{
			return Mathf.Approximately(a.x, b.x) && Mathf.Approximately(a.y, b.y);
		}

		public static Color ConvertColor(int r, int g, int b)
		{
			return new Color(r / 255f, g / 255f, b / 255f);
		}

		public static Color RedColor()
		{
			return ConvertColor(255, 80, 80);
		}

		/// <summary>Turns \uXXXX escapes, as social network names arrive, into their characters.</summary>
		public static string DecodeStringFromUTF(string text)
		{
			return Regex.Replace(text, @"\\u([0-9a-fA-F]{4})", match => ((char)Convert.ToInt32(match.Groups[1].Value, 16)).ToString());
		}

		#endregion
	}
}
