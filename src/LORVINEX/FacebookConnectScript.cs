using UnityEngine;
using System.Collections;
using Facebook;

namespace LORVINEX
{
	/// <summary>
	/// The game's bridge to the Facebook sign-in. Keeps the login state in UDM under
	/// PrefsTypes.FacebookLoginState (a TorrobexPlatformMgr.FacebookLoginState as int) and posts
	/// FBConnectStatusChange with data "loggedin" (bool).
	/// </summary>
	public class FacebookConnectScript : ALTBehaviour
	{
		public string loginScope = "public_profile";

		private static FacebookConnectScript instance;

		public static FacebookConnectScript Instance
		{
			get
			{
				return instance;
			}
		}

		void Awake()
		{
			instance = this;
		}

		public void fbLoginCalled()
		{
			FB.Login(loginScope, OnLoginResult);
		}

		public void fbLogoutCalled()
		{
			FB.Logout();
			SetLoginState(false);
		}

		// Second handler of the settings login button, after the login call itself.
		public void OnSettingsLoginCalled()
		{
			GA.Analytics.EventDataBegin();
			GA.Analytics.EventSetName("complete.facebook.login.settings");
			GA.Analytics.EventDataEnd();
		}

		private void OnLoginResult(FBResult result)
		{
			if (result == null || !string.IsNullOrEmpty(result.Error) || !FB.IsLoggedIn)
			{
				Util.LogWarning("Facebook login failed");
				return;
			}
			SetLoginState(true);
		}

		private void SetLoginState(bool loggedIn)
		{
			TorrobexPlatformMgr.FacebookLoginState state = loggedIn ? TorrobexPlatformMgr.FacebookLoginState.LoggedIn : TorrobexPlatformMgr.FacebookLoginState.LoggedOut;
			GameMgr.GetUDM().SetInt(PrefsTypes.FacebookLoginState, (int)state);
			Util.Log("FacebookConnectScript: " + state);

			if (GetNotifyMgr() != null)
			{
				Hashtable data = new Hashtable();
				data.Add("loggedin", loggedIn);
				GetNotifyMgr().PostNotify(NotifyType.FBConnectStatusChange, this, data);
			}
		}
	}
}
