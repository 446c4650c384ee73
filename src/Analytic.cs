/// <summary>
/// Source tags passed with spending, as the shop names them.
/// </summary>
public static class Analytic
{
	public const string BUILDING = Helpers.TagAnalyticsBuilding;
}
