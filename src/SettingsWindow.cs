/*
 * Drives the settings screen: sound and music toggles, the Facebook and Google Play Games sign-in
 * controls, links to the language and about windows, and promo code redemption. Init copies the
 * saved sound and music flags into the toggles and then rebuilds both social groups from the live
 * connection state. The sign-in and sign-out handlers call Init again after each change so that
 * the visible controls match the new state. A promo code is sent to the server, and the status in
 * the JSON reply selects the message shown in ErrorWindow.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.SocialPlatforms;

using GooglePlayGames;
using GooglePlayGames.BasicApi;


using Facebook.Unity;
using SmartLocalization;
using UnityEngine.Networking;
using Crosslink;

public class SettingsWindow : Window
{




	[Header("Оконные элементы")]
	public GameObject SoundsSettings;
	public GameObject MusicSettings;
	public GameObject FacebookLoggedInText;
	public GameObject FacebookLoggedUserName;
	public GameObject FacebookButtonText;
	public GameObject GooglePlayGroup;
	public GameObject GooglePlayLogInButton;
	public GameObject GooglePlayLogOutButton;
	public GameObject GooglePlayLogedInText;
	public GameObject GooglePlayLoggedUseName;
	public FlagImage flagImage;
	public InputField promoInput;



	public void OnSoundsChange()
	{
		// Forwards the toggle's current isOn value, so the sound setting follows whatever state
		// the toggle is in when this runs.
		SoundPlayer.instance.SetSoundsEnabled( SoundsSettings.GetComponent<Toggle>().isOn );
	}

	public void OnMusicChange()
	{
		SoundPlayer.instance.SetMusicEnabled( MusicSettings.GetComponent<Toggle>().isOn );
	}
	/// <summary>
	/// The sign-in and sign-out handlers also call this with a null payload and an empty callback,
	/// purely to refresh the controls.
	/// </summary>
	public override void Init( object payload,  Action callback )
	{
		base.Init( payload, callback );

		SoundsSettings.GetComponent<Toggle>().isOn = GameManager.instance.alwaysMyGameState.SoundsEnabled;
		MusicSettings.GetComponent<Toggle>().isOn = GameManager.instance.alwaysMyGameState.MusicEnabled;
		FacebookGroupInit();
		GoogleplayGroupInit();//при включении на всякий случай проверяем статусы подключений социалок
	}

	/// <summary>
	/// Has three states: connected shows the name and a disconnect label, able to connect hides the
	/// name and shows a connect label, and otherwise the whole button (the text's parent) is
	/// hidden.
	/// </summary>
	private void FacebookGroupInit()
	{
		FacebookButtonText.transform.parent.gameObject.SetActive( true );
		if( FacebookHelpers.IsConnected() )
		{
			FacebookLoggedInText.SetActive( true );
			FacebookLoggedUserName.SetActive( true );
			FacebookLoggedUserName.GetComponent<Text>().text = GameManager.instance.GetUserFacebookName();
			FacebookButtonText.transform.parent.gameObject.SetActive( true );
			FacebookButtonText.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue( "settings_facebook_disconnect" );
		}
		else if( FacebookHelpers.CanConnect() ) //если надо просто подключиться
		{
			FacebookLoggedInText.SetActive( false );
			FacebookLoggedUserName.SetActive( false );
			FacebookButtonText.transform.parent.gameObject.SetActive( true );
			FacebookButtonText.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue( "settings_facebook_connect" );
		}
		else
		{
			FacebookLoggedInText.SetActive( false );
			FacebookLoggedUserName.SetActive( false );
			FacebookButtonText.transform.parent.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// The Google group is always visible; only the log-in and log-out buttons swap, depending on
	/// authentication.
	/// </summary>
	private void GoogleplayGroupInit()
	{
		GooglePlayGroup.SetActive( true );
		if( PlayGamesPlatform.Instance.IsAuthenticated() )
		{
			GooglePlayLogInButton.SetActive( false );
			GooglePlayLogOutButton.SetActive( true );
			GooglePlayLogedInText.SetActive( true );
			GooglePlayLoggedUseName.SetActive( true );
			GooglePlayLoggedUseName.GetComponent<Text>().text = PlayGamesPlatform.Instance.localUser.userName;
		}
		else
		{
			GooglePlayLogInButton.SetActive( true );
			GooglePlayLogOutButton.SetActive( false );
			GooglePlayLogedInText.SetActive( false );
			GooglePlayLoggedUseName.SetActive( false );
		}
	}



	public void FacebookButtonAction()
	{
		// When connecting is not possible but the SDK is initialized, the button acts as
		// disconnect.
		if( FacebookHelpers.CanConnect() ) // если не подключены к фб, но фб может залогиниться без подтверждений, то подключаемся
		{
			// The first callback hides the button; the second shows it again and rebuilds the
			// group from the resulting state.
			FacebookHelpers.Connect( () =>
			{
				FacebookButtonText.transform.parent.gameObject.SetActive( false );
			},
				() =>
				{
					FacebookButtonText.transform.parent.gameObject.SetActive( true );
					FacebookGroupInit();
				}
				);
		}
		else if( FB.IsInitialized )
		{
			if( FB.IsLoggedIn )
			{
				FB.LogOut();
			}
			// The saved flag is cleared even when FB was not logged in, so the stored state always
			// ends up disconnected.
			GameManager.instance.alwaysMyGameState.FacebookIdIsSet = false;
			Init( null, () =>
			{ } );
		}
	}


	public void GooglePlayLogIn()
	{
		// The success flag is only logged, and Init runs either way so the buttons show the real
		// authentication result.
		PlayGamesPlatform.Instance.Authenticate( ( bool success ) =>
		{
			Debug.Log( "GPGS " + ( ( success == false ) ? "false" : "true" ) );
			Init( null, () =>
			{ } );
		} );
	}

	public void GooglePlayLogOut()
	{
		PlayGamesPlatform.Instance.SignOut();
		Init( null, () =>
		{ } );
	}

	public void ShowLanguageWindow()
	{
		GameManager.instance.GUI.showWindow( "LanguageWindow" );
	}

	public void GameInfoClick()
	{
		GameManager.instance.GUI.showWindow( "AboutWindow" );
	}

	/// <summary>
	/// Only updates the label texts, not which controls are visible, so it assumes the groups were
	/// already laid out by Init.
	/// </summary>
	public void UpdateFlagAndLabels()
	{
		// The flag image is optional and is skipped when it is not assigned.
		if( flagImage != null )
			flagImage.UpdateImage();
		if( FacebookHelpers.IsConnected() )
		{
			FacebookLoggedUserName.GetComponent<Text>().text = GameManager.instance.GetUserFacebookName();
			FacebookButtonText.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue( "settings_facebook_disconnect" );
		}
		else if( FacebookHelpers.CanConnect() )
		{
			FacebookButtonText.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue( "settings_facebook_connect" );
		}
		if( PlayGamesPlatform.Instance.IsAuthenticated() )
		{
			GooglePlayLoggedUseName.GetComponent<Text>().text = PlayGamesPlatform.Instance.localUser.userName;
		}
	}

	public void ActivatePromo()
	{

		// The input is lowercased before sending, so "ABC" and "abc" send the same code.
		string promo = promoInput.text.ToLower();
		GameManager.instance.ServerActions.ActivatePromo(
			promo,
			(DownloadHandler downloadHandler) =>
			{
				PromoCodeAnswer _result = JsonUtility.FromJson<PromoCodeAnswer>(downloadHandler.text);
				// Status 1 is success, 2 used, 3 limit, 4 timeout and 0 wrong; any other value
				// shows no message at all.
				switch( _result.status )
				{
					case 1:
						{

							// The list holds an empty first entry, the localized message and "Ok"
							// as its last entry.
							var _error = new List<string>()
							{
								string.Empty,
								LanguageManager.Instance.GetTextValue("promocode_check_desc_succes"),
								"Ok",

							};
							GameManager.instance.GUI.showWindow("ErrorWindow", _error, () =>
							{

								// The reward is granted inside the window's callback, tagged
								// "PromoCode", and afterwards the field is cleared and the
								// settings window is closed.
								GameManager.instance.alwaysMyGameState.AddItems(_result.reward, "PromoCode", 0, false);
								FlyingIcon.AnimateIcons( _result.reward, this.transform );

								clearPromo();
								closeWindow( false );
							});

						}
						break;
					case 3:
						{
							var _error = new List<string>()
							{
								string.Empty,
								LanguageManager.Instance.GetTextValue("promocode_check_desc_limit"),
								"Ok",

							};
							GameManager.instance.GUI.showWindow("ErrorWindow", _error, () =>
							{ });
						}
						break;
					case 4:
						{
							var _error = new List<string>()
							{
								string.Empty,
								LanguageManager.Instance.GetTextValue("promocode_check_desc_timeout"),
								"Ok",

							};
							GameManager.instance.GUI.showWindow("ErrorWindow", _error, () =>
							{ });
						}
						break;
					case 2:
						{
							var _error = new List<string>()
							{
								string.Empty,
								LanguageManager.Instance.GetTextValue("promocode_check_desc_used"),
								"Ok",

							};
							GameManager.instance.GUI.showWindow("ErrorWindow", _error, () =>
							{ });
						}
						break;
					case 0:
						{
							var _error = new List<string>()
							{
								string.Empty,
								LanguageManager.Instance.GetTextValue("promocode_check_desc_wrong"),
								"Ok",

							};
							GameManager.instance.GUI.showWindow("ErrorWindow", _error, () =>
							{ });
						}
						break;

				}



			}

		);
	}

	private void clearPromo()
	{
		// Runs only after success, so a rejected code stays in the field where the player can edit
		// it.
		promoInput.text = string.Empty;
	}
}
