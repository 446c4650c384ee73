using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sorts the renderers inside a building by depth: one lower on the screen comes nearer.
/// </summary>
public class DepthPositioner : MonoBehaviour
{
	public List<MeshRenderer> innerRenderers = new List<MeshRenderer>();

	void Start()
	{
		updatePositions();
	}

	public void updatePositions()
	{
		foreach (MeshRenderer meshRenderer in innerRenderers)
		{
			Vector3 position = meshRenderer.transform.localPosition;
			meshRenderer.transform.localPosition = new Vector3(position.x, position.y, position.y);
		}
	}
}
