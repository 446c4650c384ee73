/*
 * Converts between screen positions and integer isometric cell indices, using lines of slope ±0.5
 * spaced by the rhombus height 0.36 and offset by b0 = 0.9.
 */
using UnityEngine;

public class Grid
{
	public const float RHOMBUS_WIDTH = 0.72f;
	public const float RHOMBUS_HEIGHT = 0.36f;

	public static float ky = 0.5f;
	public static float kx = -Grid.ky;
	public static float SIZE_Y = 5f;
	public static float b0 = 0.18f*Grid.SIZE_Y;

	public static int LOCATION_Y_SIZE = 74;
	public static int LOCATION_X_SIZE = 101;

	public static Vector3 scrToIso(Vector3 point)
	{
		Vector2 localPoint = new Vector2(point.x+RHOMBUS_HEIGHT, -point.y);
		float ysm = localPoint.y-Grid.kx*localPoint.x;
		float ybg = localPoint.y-Grid.ky*localPoint.x;
		return new Vector3(Mathf.Floor((ysm-Grid.b0)/RHOMBUS_HEIGHT), -Mathf.Ceil((ybg-Grid.b0)/RHOMBUS_HEIGHT), 0);
	}

	/// <summary>
	/// Example: cell (1,1) gives x = 0.72 and y = 0.9, so the result is (0.72, -0.9), which
	/// scrToIso maps back to (1,1).
	/// </summary>
	public static Vector3 isoToScr(Vector3 point)
	{
		float x = RHOMBUS_HEIGHT*(point.x+point.y)/(Grid.ky-Grid.kx);
		float y = Grid.kx*x + (Grid.b0 + RHOMBUS_HEIGHT*point.x);
		return new Vector3(x, -y, 0);
	}

	/// <summary>
	/// Index 0 is excluded, so x runs from 1 to 100 and y from 1 to 73.
	/// </summary>
	public static bool cellOnGrid(int x, int y)
	{
		return x>0 && y>0 && x<Grid.LOCATION_X_SIZE && y<Grid.LOCATION_Y_SIZE;
	}
}
