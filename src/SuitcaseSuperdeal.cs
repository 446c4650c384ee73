using System;

/// <summary>
/// The suitcase offer: while it runs, every rewarded order puts crystals into it, up to
/// MAX_CRYSTALS; from MIN_CRYSTALS_TO_BUY they can be bought as the suitcase pack. It runs for the
/// suitcase pack's duration and a new one starts when the last has ended.
/// </summary>
[Serializable]
public class SuitcaseSuperdeal
{
	public const int MAX_CRYSTALS = 120;
	public const int MIN_CRYSTALS_TO_BUY = 60;
	public const int CRYSTALS_PER_ORDER = 5;

	public int startTime;
	public int finishTime;
	public int crystalsCount;
	public bool isBought;

	public bool IsActive
	{
		get { return !isBought && TimeRemain > 0; }
	}

	public int TimeRemain
	{
		get { return Math.Max(0, finishTime - Helpers.GetCurrentTime()); }
	}

	public int CrystalsCount
	{
		get { return crystalsCount; }
	}

	public bool CanBuyCrystals
	{
		get { return IsActive && crystalsCount >= MIN_CRYSTALS_TO_BUY; }
	}

	public void StartNew()
	{
		ItemPackConfiguration suitcase = GameConfiguration.GetSuitcase();
		if (suitcase == null || TimeRemain > 0)
		{
			return;
		}

		startTime = Helpers.GetCurrentTime();
		finishTime = startTime + suitcase.duration;
		crystalsCount = 0;
		isBought = false;
	}

	/// <summary>
	/// Puts the crystals of one order into the suitcase and returns how many went in.
	/// </summary>
	public int TakeCrystals()
	{
		int taken = Math.Min(CRYSTALS_PER_ORDER, MAX_CRYSTALS - crystalsCount);
		crystalsCount += taken;
		return taken;
	}
}
