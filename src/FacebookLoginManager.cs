using System;
using FuzzNetClient;
using FuzzNetClient.Facebook.SignIn;
using UnityEngine;

/// <summary>
/// The player's Facebook login, through the Facebook SDK: the SDK's state, and a login that asks for the player's
/// profile and friends, then connects the player's server account with it (FacebookLoginComplete when it did).
/// </summary>
public class FacebookLoginManager : MonoBehaviour
{
	private const string kPermissions = "public_profile,user_friends";

	public static FacebookLoginManager Singleton { get; private set; }

	public event Action<ConnectFacebook> FacebookLoginComplete;

	/// <summary>
	/// The token the connected account posts to Facebook with.
	/// </summary>
	public string facebookConnectedAuthToken;

	void Awake()
	{
		Singleton = this;
	}

	public bool IsLoggedIn()
	{
		return FB.IsLoggedIn;
	}

	/// <summary>
	/// Logs in through the SDK, then connects the account through the fuzzNetter; pConnected gets the connect
	/// request, failed or not.
	/// </summary>
	public void Login(BasicFuzzNetter pFuzzNetter, Action<ConnectFacebook> pConnected = null)
	{
		FB.Login(kPermissions, lResult => OnLogin(lResult, pFuzzNetter, pConnected));
	}

	private void OnLogin(FBResult pResult, BasicFuzzNetter pFuzzNetter, Action<ConnectFacebook> pConnected)
	{
		Debug.Log("[FacebookLoginManager] Logged in: " + FB.IsLoggedIn);
		ConnectFacebook lConnect = new ConnectFacebook() { fuzznetRequestCompleteCallback = lReq => OnConnect((ConnectFacebook)lReq, pConnected) };
		if (pResult.Error != null)
		{
			lConnect.fuzznetError = new FuzzNetError() { message = pResult.Error };
			OnConnect(lConnect, pConnected);
			return;
		}
		pFuzzNetter.Send(lConnect, new BasicFuzzNetter.Options() { networkErrorAsFuzzNetError = true });
	}

	/// <summary>
	/// A connected account keeps its token and the player's Facebook name ("FacebookName"), and is marked in
	/// "FacebookLoggedIn".
	/// </summary>
	private void OnConnect(ConnectFacebook pConnect, Action<ConnectFacebook> pConnected)
	{
		ConnectFacebookResponse lResponse = pConnect.fuzznetResponse as ConnectFacebookResponse;
		if (pConnect.fuzznetError == null && lResponse != null)
		{
			facebookConnectedAuthToken = lResponse.AuthToken;
			User.Instance.SetSetting("FacebookLoggedIn", true);
			User.Instance.SetSetting("FacebookName", lResponse.DisplayName);
			Debug.Log("[FacebookLoginManager] Connected as " + lResponse.DisplayName);
			if (FacebookLoginComplete != null)
			{
				FacebookLoginComplete(pConnect);
			}
		}
		if (pConnected != null)
		{
			pConnected(pConnect);
		}
	}
}
