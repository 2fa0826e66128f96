// The platform server's screens and settings.
using UnityEngine;

namespace LORVINEX.Host
{
	public static class PlatformScreens
	{
		/// <summary>
		/// The screens TorrobexPlatformMgr shows, with the labels and buttons its fields point at.
		/// </summary>
		public static void Build(GameObject uiRoot)
		{
			UIHeartbeatFailed failed = Make.Panel<UIHeartbeatFailed>(uiRoot, "UIHeartbeatFailed");
			Make.Label(failed.gameObject, "Title", "Connection Failed");
			Make.Label(failed.gameObject, "Message", "Please check your connection and subscription.");
			UIButton reconnect = Make.Button(failed.gameObject, "Reconnect", failed, "OnReconnect");
			Make.Label(reconnect.gameObject, "Label", "Reconnect");

			// A notice has only its message and an OK button that closes it through OnCancel.
			Notice(uiRoot, "UISubscriptionFailed", "Your number is not subscribed.");
			Notice(uiRoot, "UIInsufficientLoad", "You do not have enough load.");
			Notice(uiRoot, "UIConnectFailDismissable", "Unable to connect to the server.");
			// This panel has no button, so nothing on it can close it.
			Make.Label(Make.Panel<UIBase>(uiRoot, "UIGateConnectingToServer").gameObject, "Message", "Connecting to server...");

			UIGateSubscription gate = Gate(uiRoot, "UIGateSubscription_Lantevia");
			Make.Label(gate.gameObject, "Prefix", "+63");
			Make.Label(gate.gameObject, "Number", string.Empty);
			Make.Button(gate.gameObject, "Register", gate, "OnRegister");
			Make.Button(gate.gameObject, "ResendCode", gate, "OnResendCode");
			gate.verifyCode = Make.Label(gate.gameObject, "Code", string.Empty);
			gate.verifyError = Make.Label(gate.gameObject, "CodeError", "Wrong code");
			gate.verifyError.gameObject.SetActive(false);
			Make.Button(gate.gameObject, "Verify", gate, "OnVerify");
			// This gate gets only the Gate parts. Prefix, Number and the verify fields exist only
			// on the plain gate, which is why Connect reads the phone number from there.
			Gate(uiRoot, "UIGateSubscription_Lantevia_Globe").globe = true;

			UIFreeLoadVerification freeLoad = Make.Panel<UIFreeLoadVerification>(uiRoot, "UIFreeLoadVerification_Lantevia");
			freeLoad.labelCode = Make.Label(freeLoad.gameObject, "Code", string.Empty);
			freeLoad.labelResult = Make.Label(freeLoad.gameObject, "Result", string.Empty);
			Make.Button(freeLoad.gameObject, "Check", freeLoad, "OnCheckCode");
			Make.Button(freeLoad.gameObject, "Close", freeLoad, "OnCancel");

			UIConsoleWindow console = Make.Panel<UIConsoleWindow>(uiRoot, "UIConsoleWindow");
			console.logLabel = Make.Label(console.gameObject, "Log", string.Empty);
			Make.Button(console.gameObject, "Close", console, "OnCancel");

			UIGemReward gems = Make.Panel<UIGemReward>(uiRoot, "UIGemReward");
			gems.gemsLabel = Make.Label(gems.gameObject, "Gems", string.Empty);
			Make.Button(gems.gameObject, "Close", gems, "OnCancel");
		}

		private static void Notice(GameObject uiRoot, string name, string text)
		{
			UIBase notice = Make.Panel<UIBase>(uiRoot, name);
			Make.Label(notice.gameObject, "Message", text);
			Make.Button(notice.gameObject, "OK", notice, "OnCancel");
		}

		// A gate's subscribe and promo parts; the plain gate adds the number and its verification.
		private static UIGateSubscription Gate(GameObject uiRoot, string name)
		{
			UIGateSubscription gate = Make.Panel<UIGateSubscription>(uiRoot, name);
			Make.Button(gate.gameObject, "Subscribe", gate, "OnSubscribe");
			gate.promoCode = Make.Label(gate.gameObject, "Promo", string.Empty);
			Make.Label(gate.gameObject, "PromoError", string.Empty).gameObject.SetActive(false);
			Make.Button(gate.gameObject, "Redeem", gate, "OnRedeem");
			Make.Button(gate.gameObject, "Close", gate, "OnCancel");
			return gate;
		}

		/// <summary>
		/// Wires the platform's fields to the screens. The game runs as its platform build, every
		/// address pointing at the server (its URL without trailing slash).
		/// </summary>
		public static void Connect(TorrobexPlatformMgr platform, string serverUrl)
		{
			// Build must have run and "UI Root" must be active: GameObject.Find skips inactive
			// objects and returns null.
			Transform ui = GameObject.Find("UI Root").transform;
			// Each path repeats a name given in Build; renaming a child there breaks the lookup
			// here.
			platform.heartbeatErrorTitle = Get<UILabel>(ui, "UIHeartbeatFailed/Title");
			platform.heartbeatErrorMessage = Get<UILabel>(ui, "UIHeartbeatFailed/Message");
			platform.heartbeatButtonReconnect = Get<UIButton>(ui, "UIHeartbeatFailed/Reconnect");
			platform.heartbeatButtonText = Get<UILabel>(ui, "UIHeartbeatFailed/Reconnect/Label");
			platform.connectErrorMessage = Get<UILabel>(ui, "UIConnectFailDismissable/Message");
			platform.userPhoneNumberPrefix = Get<UILabel>(ui, "UIGateSubscription_Lantevia/Prefix");
			platform.userPhoneNumber = Get<UILabel>(ui, "UIGateSubscription_Lantevia/Number");
			// A new list holds only these two labels, one per gate, since both gates have a
			// PromoError.
			platform.promoCodeError = new System.Collections.Generic.List<UILabel>();
			platform.promoCodeError.Add(Get<UILabel>(ui, "UIGateSubscription_Lantevia/PromoError"));
			platform.promoCodeError.Add(Get<UILabel>(ui, "UIGateSubscription_Lantevia_Globe/PromoError"));
			platform.torrobexConsole = Get<UIConsoleWindow>(ui, "UIConsoleWindow");
			platform.gemRewardWindow = Get<UIGemReward>(ui, "UIGemReward");
			platform.worldMapWindow = Get<UIWorldMap>(ui, "UIWorldMap");
			platform.mysteryboxWindow = Get<UIMysteryBox>(ui, "UIMysteryBox");

			PlayerPrefs.SetString("LanteviaCallsEnabled", "true");
			// The carrier and promo services' fixed addresses go to the server.
			platform.telcoChkApiUrl = platform.telcoChkApiUrl.Replace("http://203.0.113.10", serverUrl);
			platform.primaryApiUrl = platform.primaryApiUrl.Replace("http://203.0.113.10", serverUrl);
			platform.redeemApiUrl = platform.redeemApiUrl.Replace("http://203.0.113.20", serverUrl);
			platform.torrobexURL = serverUrl;
			platform.client_id = "game-client";
			platform.client_secret = "game-secret";
			platform.username = "game";
			platform.password = "game-password";
			// The 60 second timeout is two 30 second heartbeat periods.
			platform.heartbeatFrequencyInSeconds = 30;
			platform.secondsBeforeTimeout = 60;
		}

		/// <summary>
		/// Transform.Find returns null for a missing path, and GetComponent on it then throws
		/// NullReferenceException; a missing component gives null instead.
		/// </summary>
		private static T Get<T>(Transform ui, string path) where T : Component
		{
			return ui.Find(path).GetComponent<T>();
		}
	}
}
