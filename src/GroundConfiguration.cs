/// <summary>
/// Building types under the names the craft panel uses.
/// </summary>
public class GroundConfiguration
{
	public enum BuildingType
	{
		// No building type in the configuration stands for it yet.
		BebyBuilding = -1
	}
}
