/*
 * Bridges Unity to the Android activity, calling its Init, UserSignIn and UserLogOut methods by
 * name. OnUserRead receives each result as key=value lines, rebuilds the static User, and hands
 * the error text and user to whichever callback is pending. Init must run before SignIn or LogOut,
 * because only InitGateway sets _currentActivity.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;

public delegate void iCallback(params object[] args);

[System.Serializable]
public enum AuthProviders
{
	Local = -2, None = -1,
	// Guest is the same account as Anonymous: at or below it is no platform account.
	Anonymous, Guest = Anonymous, Email, Google, Facebook, Twitter, GitHub, Vkontakte, Apple
}

public class SocialUser
{
	public string Id;
	public string DisplayName;
	public string IdToken;
	public string ServerAuthCode;
	public string Status;
	public AuthProviders Provider;
	/// <summary>
	/// Also true for Guest, which has the same value as Anonymous.
	/// </summary>
	public bool Anonymous { get { return Provider == AuthProviders.Anonymous; } }
}

[System.Serializable]
public class FirebaseData
{
	public string AppId;
	public string Database;
	public string ApiKey;
	public string Storage;
	public string GsmSender;
	public string WebApiId;

	public string ToJsonString()
	{
		return "{'appid':'" + AppId + "','database':'" + Database + "','apikey':'" + ApiKey + "','storage':'" + Storage + "','gsm':'" + GsmSender + "','webapiid':'" + WebApiId + "'}";
	}
}

public class FirebaseAuth : MonoBehaviour
{
	private const string InitMethod = "Init";
	private const string GetCurrentMethod = "GetCurrentUser";
	private const string LogOutMethod = "UserLogOut";
	private const string SignInMethod = "UserSignIn";

	public static SocialUser User;

	/// <summary>
	/// Becomes true as soon as Init stores its data, before any reply arrives.
	/// </summary>
	public static bool Inited { get { return _data != null; } }

	private static FirebaseData _data;

	private static UnityAction<string, SocialUser> _onSignInCallback = null;
	private static UnityAction<string, SocialUser> _onInit = null;

	private static AndroidJavaClass _unity;
	private static AndroidJavaObject _currentActivity;

	private static void InitGateway()
	{
		_unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		_currentActivity = _unity.GetStatic<AndroidJavaObject>("currentActivity");
	}

	public static void Init(FirebaseData data, AuthProviders provider, UnityAction<string, SocialUser> onSignIn)
	{
		_data = data;
		InitGateway();
		_onInit = onSignIn;
		Debug.Log("Call activity");
		// The provider goes as its integer value, so Google is sent as 2.
		_currentActivity.Call(InitMethod, _data.ToJsonString(), ((int)provider));
	}

	public static void SignIn(AuthProviders provider, UnityAction<string, SocialUser> onSignIn)
	{
		// Only one sign-in callback is kept, so a second call before the reply replaces the first.
		_onSignInCallback = onSignIn;
		_currentActivity.Call(SignInMethod, (int)provider);
	}

	public static void LogOut(UnityAction<string, SocialUser> onSignIn)
	{
		_onSignInCallback = onSignIn;
		// User is cleared at once, not when the reply arrives.
		User = null;
		_currentActivity.Call(LogOutMethod);
	}

	// Callbacks

	public void OnUserRead(object json)
	{
		Debug.Log("OnUserRead");

		var jsonDict = new Dictionary<string, object>();

		using (var sr = new System.IO.StringReader(json.ToString()))
		{
			string line;

			while ((line = sr.ReadLine()) != null)
			{
				// Each line is "key=value"; a line without '=' throws on split[1], and only the
				// first '=' splits, so the value keeps any '=' of its own.
				var split = line.Split(new[] { '=' }, 2);

				jsonDict[split[0].Trim()] = split[1].Trim();
			}
		}

		// Resetting first means an error reply leaves no user from an earlier sign-in.
		User = null;

		// A reply must contain msg, and an empty msg means success.
		var error = jsonDict["msg"].ToString();

		if (string.IsNullOrEmpty(error))
		{
			if (jsonDict.ContainsKey("serverkey"))
			{
				User = new SocialUser()
				{
					ServerAuthCode = jsonDict["serverkey"].ToString(),
					Provider = (AuthProviders)int.Parse(jsonDict["provider"].ToString()),
					Id = jsonDict["uid"].ToString(),
					DisplayName = jsonDict["name"].ToString()
				};

			}
			else
			{
				error = "No server key";
			}
		}


		// The init callback takes priority, so while it is pending it also receives any sign-in
		// reply, and each callback is cleared after one use.
		if (_onInit != null)
		{
			_onInit(error, User);
			_onInit = null;
		}
		else if (_onSignInCallback != null)
		{
			_onSignInCallback(error, User);
			_onSignInCallback = null;
		}
	}

	/// <summary>
	/// Writes text sent from the native side to the Unity log.
	/// </summary>
	public void AndroidLog(object str)
	{
		Debug.Log(str);
	}
}
