using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A locked piece of land on the map that the player unlocks by building on it: a square of
/// EXTENSION_SIZE cells that holds no building until it is ready. A tap offers it in the finalize
/// window; once bought it is built until its finish time, with the speed-up panel shown meanwhile;
/// then a tap pays its finalize cost for its finalize reward and the land opens.
/// </summary>
public class Extension : MonoBehaviour, IExtendedBuilding
{
	public ExtensionConfiguration configuration;

	/// <summary>
	/// Null until the extension is bought.
	/// </summary>
	public UserExtension userExtension;

	/// <summary>
	/// The map is cut into squares of EXTENSION_SIZE cells counted row by row from cell (1, 1); the
	/// extension whose name is n covers square n.
	/// </summary>
	public int coordsX
	{
		get { return 1 + configuration.name % SquaresInRow * ExtensionConfiguration.EXTENSION_SIZE; }
	}

	public int coordsY
	{
		get { return 1 + configuration.name / SquaresInRow * ExtensionConfiguration.EXTENSION_SIZE; }
	}

	private static int SquaresInRow
	{
		get { return (Grid.LOCATION_X_SIZE - 1) / ExtensionConfiguration.EXTENSION_SIZE; }
	}

	public bool Covers(int x, int y)
	{
		return x >= coordsX && x < coordsX + ExtensionConfiguration.EXTENSION_SIZE
			&& y >= coordsY && y < coordsY + ExtensionConfiguration.EXTENSION_SIZE;
	}

	/// <summary>
	/// Answers a tap as a building does: not while the tutorial blocks it, in edit mode or on a
	/// friend's farm.
	/// </summary>
	public void OnClick()
	{
		if (GameManager.instance.TutorialEngine.EverythingIsBlocked) return;
		if (!GameManager.instance.TutorialEngine.CanClick(gameObject)) return;
		if (GameManager.instance.GUI.currentGameMode != MainGUI.MODE_NORMAL || GameManager.instance.atFriendsFarm) return;

		if (userExtension == null)
		{
			GameManager.instance.GUI.showWindow(MainGUI.WINDOW_FINALIZE, configuration, StartBuilding);
		}
		else if (userExtension.isBuilding)
		{
			GameManager.instance.GUI.ShowSpeedUpPanel(this);
		}
		else if (userExtension.needFinalize)
		{
			OpenLand();
		}
	}

	private void StartBuilding()
	{
		int time = Helpers.GetCurrentTime();
		userExtension = new UserExtension() { extensionId = configuration.name, startTime = time, finishTime = time + configuration.time };
		GameManager.instance.gameState.extensionsHolder.add(userExtension);
	}

	private void OpenLand()
	{
		List<ExtensionFinalizeCostConfiguration> cost = GameConfiguration.GetExtensionFinalizeCost(configuration.name);
		GameManager.instance.gameState.TryToBuy(cost, CustomGAVariables.SOURCE_EXTENSION, configuration.name.ToString(), () =>
		{
			DecreasingIcon.AnimateIcons(cost, transform);
			List<ExtensionFinalizeRewardConfiguration> reward = GameConfiguration.GetExtensionFinalizeReward(configuration.name);
			GameManager.instance.gameState.AddItems(reward, CustomGAVariables.SOURCE_EXTENSION, configuration.name);
			FlyingIcon.AnimateIcons(reward, transform);

			userExtension.isReady = true;
			GameManager.instance.location.Extensions.Remove(this);
			Destroy(gameObject);
		}, true, false, false, AdsPlacements.NotEnoughMaterials.UNLOCK_TERRITORY);
	}
}
