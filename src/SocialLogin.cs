/*
 * Signs the player in through Google Play Games and keeps the results on one persistent instance.
 * AuthCode receives a server auth code after a successful sign-in, and AuthFalse records a failed
 * Google sign-in. Start configures and activates the platform before signing in, so
 * Social.localUser goes through Play Games. GameCenterSignIn only adds its outcome to the debug
 * text and sets neither field.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

public class SocialLogin : MonoBehaviour
{
	/// <summary>
	/// This keeps a single persistent instance across scene loads; a copy that comes with the
	/// scene loaded again removes itself.
	/// </summary>
	private void Awake()
	{
		if (SocialLogin.instance != null && SocialLogin.instance != this)
		{
			Destroy(this.gameObject);
			return;
		}
		SocialLogin.instance = this;
		DontDestroyOnLoad(this);
	}

	private void Start()
	{
		// The false argument asks for a server auth code without forcing a refresh. RequestIdToken
		// also asks for an ID token.
		PlayGamesClientConfiguration playGamesClientConfiguration = new PlayGamesClientConfiguration.Builder().RequestServerAuthCode(false).RequestIdToken().Build();
		PlayGamesPlatform.InitializeInstance(playGamesClientConfiguration);
		PlayGamesPlatform.DebugLogEnabled = false;
		// InitializeInstance has to come before Activate, so that the activated platform uses this
		// configuration.
		PlayGamesPlatform.Activate();
		this.GoogleSignIn();
	}

	public void GoogleSignIn()
	{
		Social.localUser.Authenticate(delegate(bool success)
		{
			if (success)
			{
				Debug.Log("Auth was a success! " + Social.localUser.id);
				this.debug = "Auth was a success! " + Social.localUser.id;
				try
				{
					// If this throws, the exception is logged and recorded in debug, and AuthCode
					// keeps its earlier value.
					this.AuthCode = PlayGamesPlatform.Instance.GetServerAuthCode();
					this.debug = this.debug + "\nAuthCode received";
					Debug.Log("AuthCode received");
				}
				catch (Exception ex)
				{
					Debug.Log("Error Getting Id Token: " + ex.Message);
					this.debug = this.debug + "\nError Getting Id Token: " + ex.Message;
				}
			}
			else
			{
				this.AuthFalse = true;
				print("Auth False");
				this.debug += "Auth False";
			}
		});
	}

	public void GameCenterSignIn()
	{
		Social.localUser.Authenticate(delegate(bool success)
		{
			if (success)
			{
				Debug.Log("Auth was a success! " + Social.localUser.id);
				this.debug = this.debug + "Auth was a success! " + Social.localUser.id;
			}
			else
			{
				print("Auth False");
				this.debug += "Auth False";
			}
		});
	}

	public static SocialLogin instance;

	public string AuthCode;

	public bool AuthFalse;

	/// <summary>
	/// This collects status text that is written here but not read within the class.
	/// </summary>
	private string debug = string.Empty;
}
