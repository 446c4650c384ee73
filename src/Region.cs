using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A region of the orders map: its name key and the hint shown while it is locked.
/// </summary>
[Serializable]
public class Region : BaseIdClass
{
	public string name;
	public string hint;

	/// <summary>
	/// Region id to the localization key of its name.
	/// </summary>
	public static Dictionary<int, string> regionsNameKeys
	{
		get
		{
			return GameConfiguration.regionsConfiguration.list.ToDictionary(region => region.id, region => region.name);
		}
	}
}
