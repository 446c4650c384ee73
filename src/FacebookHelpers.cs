/*
 * Links the Facebook account to the player's save. Connect pauses save uploads, logs in when
 * needed and loads friends. GetMyInfo then reads the first name, and SetFacebookId sends the user
 * id to the server. Depending on the reply, the code either shows SavingsWindow with the returned
 * data or picks the device save; either way, save uploads resume, a first-ever link grants five
 * diamonds, and afterConnect runs.
 */
using System;
using System.Collections.Generic;
using CrossLinkUtils.MeldeTro.DependencyStuff;
using Facebook.Unity;
using UnityEngine.Networking;

public static class FacebookHelpers
{
	/// <summary>
	/// First name from the last profile request; it stays empty if none was returned.
	/// </summary>
	public static string UserName = string.Empty;

	public static bool CanConnect()
	{
		// True when the SDK is ready and either no login exists or the server link is not
		// recorded, so a logged-in user whose link did not complete can retry.
		return FB.IsInitialized && (!FB.IsLoggedIn || !GameManager.instance.alwaysMyGameState.FacebookIdIsSet);
	}

	public static bool IsConnected()
	{
		return FB.IsInitialized && FB.IsLoggedIn && GameManager.instance.alwaysMyGameState.FacebookIdIsSet;
	}

	public static void Connect(Action beforeConnect, Action afterConnect)
	{
		if(CanConnect())
		{
			// Cleared before the request, so IsConnected reports false until the PickSave callback
			// sets it again.
			GameManager.instance.alwaysMyGameState.FacebookIdIsSet = false;
			beforeConnect();
			GameManager.instance.ServerActions.sendSavePaused=true;

			if(!FB.IsLoggedIn)
			{
				var loginParams = new List<string> { "public_profile", "email", "user_friends" };

				FB.LogInWithReadPermissions(loginParams, delegate
				                            {
					GameManager.instance.GetFriends(() => {
						if(FB.IsLoggedIn)
                        {
							GetMyInfo(afterConnect);
						}
						else
						{
							// The login was cancelled or failed: saves go on as before.
							GameManager.instance.ServerActions.sendSavePaused = false;
							afterConnect();
						}
					}, true);
				});
			}
			else
			{
				GetMyInfo(afterConnect);
			}
		}
	}

    public static void GetMyInfo(Action afterConnect)
	{
		// Tracks a social login only for users who have never been linked.
		if (!GameManager.instance.alwaysMyGameState.FacebookIdEverSet)
		{
			AnalyticsProcessor.TrackSocialLogin("FB");
		}

		FB.API("/me?fields=id,first_name", HttpMethod.GET, (IGraphResult result) => 
		{
			var userInfo = new JSONObject(result.RawResult);
			if (userInfo.HasField("first_name"))
			{
				UserName = userInfo["first_name"].str;
			}

			SetFacebookId(afterConnect);
		});
	}

	public static void SetFacebookId(Action afterConnect)
	{
		var accessToken = AccessToken.CurrentAccessToken;
		GameManager.instance.ServerActions.SetFacebookId(accessToken.UserId, (downloadHandler) => 
		{
			// Any reply other than ok is parsed as JSON and handed to SavingsWindow, whose close
			// action resumes save uploads.
			if (downloadHandler.text != "ok")
			{
				var json = new JSONObject(downloadHandler.text);
				GameManager.instance.GUI.showWindow("SavingsWindow", json, () =>
				{
					GameManager.instance.ServerActions.sendSavePaused = false;
					if (!GameManager.instance.alwaysMyGameState.FacebookIdEverSet)
					{
						// First-ever link bonus: 5 diamonds.
						var reward = new List<UserOrderResult>{new UserOrderResult { item_id = ItemConfiguration.ITEM_DIAMONDS, item_count = 5 }};
						GameManager.instance.alwaysMyGameState.AddItems(reward);
						FlyingIcon.AnimateIcons(reward, GameManager.instance.GUI.normalMode.transform);
					}
					afterConnect();
				});
			}
			else
			{
				GameManager.instance.ServerActions.PickSave(DeviceIdentifier.DeviceId, (handler) =>
				{
					GameManager.instance.alwaysMyGameState.FacebookIdIsSet = true;
					SaveHolder.instance.UserFBId = Convert.ToInt64(AccessToken.CurrentAccessToken.UserId);
					GameManager.instance.ServerActions.sendSavePaused = false;
					if (!GameManager.instance.alwaysMyGameState.FacebookIdEverSet)
					{
						var reward = new List<UserOrderResult> { new UserOrderResult { item_id = ItemConfiguration.ITEM_DIAMONDS, item_count = 5 } };
						GameManager.instance.alwaysMyGameState.AddItems(reward);
						FlyingIcon.AnimateIcons(reward, GameManager.instance.GUI.normalMode.transform);
					}
					GameManager.instance.alwaysMyGameState.FacebookIdEverSet = true;
					afterConnect();
				});
			}
		});
	}
}
