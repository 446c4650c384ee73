using System;

/// <summary>
/// A condition an action (pack) must meet to start; see GameConfiguration.CheckActionRestrictions.
/// </summary>
[Serializable]
public class ActionRestrictionConfiguration : BaseIdClass
{
	public int action_id;
	public int condition_type;
	public int condition_value;
}
