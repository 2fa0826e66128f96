/*
 * Runs the game's traffic with a remote platform server: registration, verification, subscription
 * and promo checks, game-data sync before and after runs, heartbeats, rewards and icon downloads.
 * Most public api methods build a URL and form, raise hasPendingRequest and start callApiRequest.
 * That coroutine waits for an access token and, when asked, a session id, then sends the request
 * and passes it to a per-call callback. The callback parses the JSON reply and updates
 * UserDataMgr, PlayerPrefs and UI windows. Token and session state live in the user data store and
 * static fields, and a 401 reply clears both so the next call fetches them again. Update polls two
 * timers: one fires heartbeats while enabled, the other shows the failure window when a call runs
 * too long.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LORVINEX;

namespace LORVINEX
{
	public class TorrobexPlatformMgr : MonoBehaviour {
		private FBStatus fbStatus = FBStatus.Ready;

		public bool showFBConsole;
		public bool connectFbAtStart;

		/// <summary>
		/// Set by startHeartbeat; while true, Update calls CheckInternetStatus every frame to see
		/// whether a heartbeat is due.
		/// </summary>
		private bool checkInternetStatus = false;
		
		public enum FacebookLoginState
		{
			Never,
			LoggedOut,
			LoggedIn,
		}

		/// <summary>
		/// Stored as an int under the "AccessTokenState" key of the user data store. Reads default
		/// to 0, so a store that never saved it reads FirstRun and the next call fetches a token.
		/// AcessTokenBeingRetrieved marks a fetch in flight, and
		/// retrieveAndCheckAccessTokenCoroutine polls until it changes.
		/// </summary>
		public enum AccessTokenState
		{
			FirstRun,
			AccessTokenValid,
			AccessTokenInvalid,
			AcessTokenBeingRetrieved
		}

		//session timeout in seconds
		public int secondsBeforeTimeout;

		/// <summary>
		/// Assigned in Awake; the Instance property returns whichever component ran Awake last.
		/// </summary>
		private static TorrobexPlatformMgr instance;

		public bool UISummaryBeingShown = false;

		public enum InternetConnectionState
		{
			FirstRun,
			NotConnected,
			Connected
		}

		private InternetConnectionState icState;
		
		/// <summary>
		/// Holds a point in time, not a span: the moment of the last heartbeat reply or of
		/// startHeartbeat. CheckInternetStatus measures elapsed time from it.
		/// </summary>
		private DateTime timeSinceLastHeartbeat;
		/// <summary>
		/// Refreshed when callApiRequest starts and again after each wait phase (token, session),
		/// so the timeout in checkSessionTimeout measures only the current phase.
		/// </summary>
		private DateTime timeSinceLastApiCall;
		/// <summary>
		/// Example: with 30 and a heartbeat reply at 12:00:00, CheckInternetStatus starts the next
		/// heartbeat on the first frame at or after 12:00:30.
		/// </summary>
		public int heartbeatFrequencyInSeconds;

		public GameObject RunSummaryWindow;
		public UIConsoleWindow torrobexConsole;

		public GameObject platformTesterWindow;
		
		public UIGemReward gemRewardWindow;
		
		private bool platformLoggedIn;
		/// <summary>
		/// Busy flag exposed through hasPendingRequests. It is raised before request coroutines
		/// start and lowered when they end or abort. It is one bool, not a counter, so overlapping
		/// calls share it.
		/// </summary>
		private bool hasPendingRequest;
		
		/// <summary>
		/// True while callApiRequest is running; Update checks the timeout only while it is set.
		/// </summary>
		private bool startCountingTimeout = false;
		
		public UILabel userPhoneNumberPrefix;
		public UILabel userPhoneNumber;

		public UILabel connectErrorMessage;

		public GameObject runStartButtonObject;
		public UIButton runStartButton;

		public UILabel heartbeatErrorTitle;
		public UILabel heartbeatErrorMessage;
		public System.Collections.Generic.List<UILabel> promoCodeError;

		/// <summary>
		/// Keeps CheckInternetStatus from starting a second heartbeat while one is in flight; the
		/// heartbeat and check-online callbacks clear it first thing.
		/// </summary>
		private bool hasPendingHeartbeat;

		/// <summary>
		/// Base address prefixed to platform paths. The fields below are posted by
		/// getAccessTokenCoroutine as an OAuth2 password grant.
		/// </summary>
		public string torrobexURL;
		public string username;
		public string password;
		public string client_id;
		public string client_secret;
		
		private bool accessTokenRetrieved;
		private bool accessTokenValid;
		private bool hasPendingAccessTokenRequest;
		/// <summary>
		/// Set once a reply with session_id is parsed. It is cleared only on a 401, after which the
		/// next call that needs a session fetches a new one.
		/// </summary>
		private bool sessionIdRetrieved;
		/// <summary>
		/// Polled every 3 seconds by retrieveAndCheckSessionIdCoroutine; retrieveSessionCoroutine
		/// clears it when its reply has been handled.
		/// </summary>
		private bool sessionIdBeingRetrieved;
		
		private bool hasPendingSessionIdRequest;
		/// <summary>
		/// Static, so the session id is shared by every instance of this component. callApiRequest
		/// attaches it to requests that need a session.
		/// </summary>
		private static string sessionId;
		
		/// <summary>
		/// Shared by callApiRequest and the direct coroutines for IP lookup, telco check, subscribe
		/// and promo redeem; each new call replaces it.
		/// </summary>
		private HTTP.Request apiRequest;

		/// <summary>
		/// Set to the finished request at the end of each callApiRequest; checkRegistrationStatus
		/// reads its reply.
		/// </summary>
		public HTTP.Request lastRequest;

		public UIWorldMap worldMapWindow;

		/// <summary>
		/// Format slots: {0} gets sID, {1} gets pass, {2} gets the user number with a leading "0"
		/// added by callSubscribeGlobe.
		/// </summary>
		public string primaryApiUrl = "http://203.0.113.10/services/run_run_v/api/input.jsp?sId={0}&password={1}&number={2}&transType=2";
		public string redeemApiUrl = "http://203.0.113.20/services/tropa/game/TropaGameController";
		/// <summary>
		/// Format slots: {0} user, {1} password, {2} the user number as given to callCheckTelco.
		/// </summary>
		public string telcoChkApiUrl = "http://203.0.113.10/services/app01/telcocheck/input?u={0}&pw={1}&n={2}";
		private static string sID = "SERVICE_ID";
		private static string pass = "SERVICE_PASSWORD";
		private static string telcoChkU = "TELCO_CHECK_USER";
		private static string telcoChkPw = "TELCO_CHECK_PASSWORD";

		public enum Telco {
			None,
			Globe,
			Smart,
			Sun,
			Unknown
		};
		
		/// <summary>
		/// NoConnectionFound is set by callback failures and by failed subscription gates.
		/// UnauthorizedSession is set only on a 401 reply. NoError is set after game data from a
		/// register or pre-run sync reply parses.
		/// </summary>
		public enum ConnectionErrorState {
			NoError,
			NoConnectionFound,
			UnauthorizedSession
		}
		public ConnectionErrorState connectionErrorState;

		/// <summary>
		/// Callbacks receive the request after callApiRequest stops waiting on it and read status
		/// and text from its response.
		/// </summary>
		private delegate void RequestCallback(HTTP.Request request);

		/// <summary>
		/// These three flags are filled from the last reply by checkRegistrationStatus and reset to
		/// false by apiCreateUser.
		/// </summary>
		public bool userPreviouslyRegistered;
		public bool userPreviouslyVerified;
		public bool userPreviouslySubscribed;
		
		/// <summary>
		/// Set to zero before each user-data PUT, then increased by the hard_currency_awarded value
		/// in the reply and handed to the gem reward window when positive.
		/// </summary>
		public int bufferedGemsToReward;

		public bool hasMysteryBox;
		
		/// <summary>
		/// Decides the "first" field sent by apiSendVerificationSMS: "true" while this is false,
		/// "false" once it is set.
		/// </summary>
		public bool hasAlreadyResentVerificationOnce = false;

		private string countryCode;

		/// <summary>
		/// Cleared at the start of each callback's parse and set when parsing fails or a
		/// subscription gate rejects the user. callSucceded and the end of callApiRequest read it.
		/// </summary>
		private Exception lastException;
		private string responseText;
		private int responseStatus;

		/// <summary>
		/// Set true by failure paths that show UIHeartbeatFailed, including the 401 path in
		/// callApiRequest.
		/// </summary>
		public bool reconnectOnPress;

		/// <summary>
		/// Failure simulation. Heartbeats count successes in currentHeartbeatSuccess and fail once
		/// it reaches successBeforeFailedHeartbeat. Other calls alternate on thisIsAFailCall, and
		/// callShouldFail holds the decision for the current call.
		/// </summary>
		private bool simulateFailedConnection = false;
		private int currentHeartbeatSuccess = 0;
		private bool thisIsAFailCall = true;
		private bool callShouldFail = false;
		private int successBeforeFailedHeartbeat = 3;
		private bool showSubCheckFail = true;
		public bool runHeartbeatSucceeded;
		/// <summary>
		/// Set on a 401 reply and cleared when parseAccessToken saves a new token. While set,
		/// callApiRequest leaves UIHeartbeatFailed shown.
		/// </summary>
		private bool needsToRestart = false;

		public UIButton heartbeatButtonReconnect;
		public UILabel heartbeatButtonText;

		public UIMysteryBox mysteryboxWindow;

		public bool gameWasRestarted;

		public bool showDailyReward;
		public int lastLevelRun;
		public bool hasRun;
		public bool hasUsedRespawn;
		public bool getPromoCode;

		public static TorrobexPlatformMgr Instance
		{
			get
			{
				return instance;
			}
		}
		
		public void showConsole()
		{
			torrobexConsole.Show();
		}

		public bool hasPendingRequests()
		{
			return hasPendingRequest;
		}
		
		/// <summary>
		/// Resetting the timer here means the first heartbeat comes a full
		/// heartbeatFrequencyInSeconds later, not on the next frame. Passing false stops polling
		/// without touching a heartbeat already in flight.
		/// </summary>
		public void startHeartbeat(bool b)
		{
			timeSinceLastHeartbeat = DateTime.Now;
			checkInternetStatus = b;
		}
		
		/// <summary>
		/// Raises the flag that callApiRequest waits on before the coroutine is started by name.
		/// </summary>
		public void apiGetAccessToken()
		{
			hasPendingAccessTokenRequest = true;
			StartCoroutine("getAccessTokenCoroutine");
		}

		/// <summary>
		/// Posts the OAuth2 password grant to the token endpoint and waits frame by frame for the
		/// reply. parseAccessToken saves the token and marks the state valid. If the state is still
		/// "being retrieved" afterwards, because of an exception or a reply without access_token,
		/// it is set to invalid so pollers stop waiting.
		/// </summary>
		private IEnumerator getAccessTokenCoroutine()
		{
			string url = torrobexURL + "/oauth2/access_token/";
			WWWForm form = new WWWForm();
			
			form.AddField("username", username);
			form.AddField("password", password);
			form.AddField("client_id", client_id);
			form.AddField("client_secret", client_secret);
			form.AddField("grant_type", "password");
			
			torrobexConsole.Log("connecting to: " + url);
			// The logged post data leaves out password and client_secret.
			torrobexConsole.Log("post data: username=" + username + "&client_id=" + client_id + "&grant_type=password");
			
			HTTP.Request request = new HTTP.Request("post", url, form);
			request.Send();
			
			while (!request.isDone)
			{
				yield return null;
			}

			try
			{
				lastException = null;
				responseStatus = request.response.status;
				responseText = request.response.Text;
				parseAccessToken(request.response.Text); 
			}
			catch(Exception e)
			{
				Debug.LogError("unable to parse access token: " + e.ToString());
				lastException = e;
				connectionErrorState = ConnectionErrorState.NoConnectionFound;
				// A reply that cannot be parsed shows the failure window; the state check below
				// still runs, so waiting callers are released.
				GameMgr.Instance.GetUIMgr().ShowUI("UIHeartbeatFailed");
			}

			// A failed request or a reply without a token ends the retrieval as invalid.
			if(GameMgr.GetUDM().GetInt("AccessTokenState", 0) == (int)AccessTokenState.AcessTokenBeingRetrieved)
			{
				GameMgr.GetUDM().SetInt("AccessTokenState", (int)AccessTokenState.AccessTokenInvalid);
			}
			
			// Cleared last, after the state has its final value, so a caller waking on this flag
			// already sees Valid or Invalid.
			hasPendingAccessTokenRequest = false;
		}




		/// <summary>
		/// Skips the fetch when the stored state is already Valid. In that case the flag is cleared
		/// before the first yield, and StartCoroutine runs a coroutine up to its first yield at
		/// once, so callApiRequest sees the flag down without waiting.
		/// </summary>
		private IEnumerator retrieveAndCheckAccessTokenCoroutine()
		{
			UserDataMgr gdm = GameMgr.GetUDM();
			
			Debug.Log("previous access token present: " + !string.IsNullOrEmpty(gdm.GetString("AccessToken", string.Empty)));
			
			//if do not have an accessTokenState of valid, try to get one
			if(gdm.GetInt("AccessTokenState", 0) != (int)AccessTokenState.AccessTokenValid)
			{
				// Marking the state before the request starts lets the poll below and the end of
				// getAccessTokenCoroutine tell a fetch in flight from a finished one.
				gdm.SetInt("AccessTokenState", (int)AccessTokenState.AcessTokenBeingRetrieved);
				apiGetAccessToken();
				
				// Polls every 3 seconds. Example: a reply after 1 second is seen at the 3-second
				// check, so callers wait at least one poll interval.
				while(gdm.GetInt("AccessTokenState", 0) == (int)AccessTokenState.AcessTokenBeingRetrieved)
				{
					yield return new WaitForSeconds(3);
				}
			}

			hasPendingAccessTokenRequest = false;
		}
		
		/// <summary>
		/// Fetches a session only when none has been retrieved. It then polls until
		/// retrieveSessionCoroutine reports it has finished, whether or not a session id came back.
		/// </summary>
		private IEnumerator retrieveAndCheckSessionIdCoroutine()
		{
			UserDataMgr gdm = GameMgr.GetUDM();
			
			if(!sessionIdRetrieved)
			{
				sessionIdBeingRetrieved = true;
				
				// Uses the stored UserMIN; before registration this is the empty string.
				apiRetrieveSession(gdm.GetString("UserMIN", string.Empty));
				
				while(sessionIdBeingRetrieved)
				{
					yield return new WaitForSeconds(3);
				}
			}
			
			hasPendingSessionIdRequest = false;
		}

		/// <summary>
		/// Handles the PUT sent by apiUpdateUserAfterRun. Gems from the reply are awarded and a
		/// further sync is sent; any exception reading or parsing the reply shows the failure
		/// window.
		/// </summary>
		private void AfterRunRequestCallback(HTTP.Request request)
		{
			try
			{
				lastException = null;
				responseStatus = request.response.status;
				responseText = request.response.Text;

				bufferedGemsToReward += parseGemsToReward(request.response.Text);

				if (bufferedGemsToReward > 0)
				{
					gemRewardWindow.awardGems(bufferedGemsToReward);
					// SyncPlayerData goes through apiUpdateUser, which zeroes bufferedGemsToReward
					// before it sends.
					SyncPlayerData();
				}

				RunSummaryWindow.transform.localPosition = new Vector3(6f, -500f, 0f);
				//run summmary updated at this point
			}
			catch(Exception e)
			{
				Debug.LogError("heartbeat failed: " + e.ToString());
				lastException = e;
				connectionErrorState = ConnectionErrorState.NoConnectionFound;
				reconnectOnPress = true;
				GameMgr.Instance.GetUIMgr().ShowUI("UIHeartbeatFailed");
			}
		}
		/// <summary>
		/// Second step of the pre-run flow. It loads the server's game data, resets per-run
		/// counters, then chains a subscription heartbeat whose reply is judged by
		/// RunCheckCallback.
		/// </summary>
		private void RunSyncRequestCallback(HTTP.Request request)
		{
			UserDataMgr gdm = GameMgr.GetUDM();
			// Read before parsing so the chained heartbeat uses the number stored before the
			// server data loads.
			string currentUserMIN = gdm.GetString("UserMIN", string.Empty);

			try
			{
				parseServerGameData(request.response.Text);
				connectionErrorState = ConnectionErrorState.NoError;

				// Coins, revive count and mystery-box flag are reset after the server data load so
				// values from the previous run do not carry into this one.
				gdm.ResetCoinsForGameState();
				gdm.SetInt("ReviveCountThisRun", 0);
				gdm.SetBool("RunGotMysteryBox", false);

				// When hasRun is set, the level of the last run is written back after the server
				// data load.
				if (hasRun)
				{
					gdm.SetInt("RunCurrentLevel", lastLevelRun);
				}

				hasUsedRespawn = false;
								
				responseStatus = request.response.status;
				responseText = request.response.Text;
				
				// The URL already has a query string, so callApiRequest can append "&session=..."
				// to it.
				string url = "/game/heartbeat?flags=session&flags=subscription&game=lorvinex&identifier_type=mn&identifier=" + currentUserMIN;
				WWWForm form = new WWWForm();
				hasPendingRequest = true;
				StartCoroutine(callApiRequest(url, form, "GET", RunCheckCallback));
			}
			catch(Exception e)
			{
				Debug.LogError("heartbeat failed: " + e.ToString());
				lastException = e;
				connectionErrorState = ConnectionErrorState.NoConnectionFound;
				reconnectOnPress = true;
				GameMgr.Instance.GetUIMgr().ShowUI("UIHeartbeatFailed");
			}
		}
		/// <summary>
		/// Handles the PUT sent by apiUpdateUser: records the reply and awards any gems it reports.
		/// Unlike AfterRunRequestCallback it starts no further sync.
		/// </summary>
		private void SyncRequestCallback(HTTP.Request request)
		{
			try
			{
				lastException = null;
				responseStatus = request.response.status;
				responseText = request.response.Text;
				
				bufferedGemsToReward += parseGemsToReward(request.response.Text);
				
				if(bufferedGemsToReward > 0)
				{
					gemRewardWindow.awardGems(bufferedGemsToReward);
					Debug.Log("Gems are awarded! " + bufferedGemsToReward);
				}
			}
			catch(Exception e)
			{
				Debug.LogError("heartbeat failed: " + e.ToString());
				lastException = e;
				connectionErrorState = ConnectionErrorState.NoConnectionFound;
				reconnectOnPress = true;
				GameMgr.Instance.GetUIMgr().ShowUI("UIHeartbeatFailed");
			}
		}
		/// <summary>
		/// Handles the promo validate call; parseCodeResult stores the outcome in freeCodeResult.
		/// </summary>
		private void CheckCodeCallback(HTTP.Request request)
		{
			try
			{
				lastException = null;
				responseStatus = request.response.status;
				responseText = request.response.Text;
				parseCodeResult(responseText);
			}
			catch(Exception e)
			{
				lastException = e;
				connectionErrorState = ConnectionErrorState.NoConnectionFound;
				GameMgr.Instance.GetUIMgr().ShowUI("UIHeartbeatFailed");
			}
		}
		
		/// <summary>
		/// Stores the code from the get-code reply under "FreeLoadCode", where apiCheckCode reads
		/// it.
		/// </summary>
		private void GetCodeCallback(HTTP.Request request)
		{
			try
			{
				lastException = null;
				responseStatus = request.response.status;
				responseText = request.response.Text;
				string promoCode = parseGameCode(responseText);
				PlayerPrefs.SetString("FreeLoadCode", promoCode);
			}
			catch(Exception e)
			{
				lastException = e;
				connectionErrorState = ConnectionErrorState.NoConnectionFound;
				GameMgr.Instance.GetUIMgr().ShowUI("UIHeartbeatFailed");
			}
		}
		
		/// <summary>
		/// Records status and text only. Access to the reply failing is the sole failure signal
		/// here.
		/// </summary>
		private void CheckOnlineCallback(HTTP.Request request)
		{
			hasPendingHeartbeat = false;
			
			try
			{
				lastException = null;
				responseStatus = request.response.status;
				responseText = request.response.Text;
			}
			catch(Exception e)
			{
				lastException = e;
				connectionErrorState = ConnectionErrorState.NoConnectionFound;

				GameMgr.Instance.GetUIMgr().ShowUI("UIHeartbeatFailed");
			}
		}

		/// <summary>
		/// Reply to the periodic session-less heartbeat. On failure it shows the pause window when
		/// a player exists, posts a pause notification, stops heartbeat polling and shows the
		/// failure window.
		/// </summary>
		private void RunHeartbeatCallback(HTTP.Request request)
		{
			hasPendingHeartbeat = false;
			
			try
			{
				lastException = null;
				responseStatus = request.response.status;
				responseText = request.response.Text;
			}
			catch(Exception e)
			{
				UIMgr mgr = GameMgr.Instance.GetUIMgr();
				if(mgr != null && GameMgr.Instance.GetPlayerGO()!=null){
				mgr.ShowUI("UIPause");
				}
				NotifyMgr nMgr = GameMgr.Instance.GetNotifyMgr ();
				if(nMgr!=null){
					nMgr.PostNotify(NotifyType.PauseGame,this);
				}
				Debug.LogError("heartbeat failed: " + e.ToString());
				// Polling stays off until startHeartbeat(true) runs again, which RunCheckCallback
				// does after a successful pre-run check.
				startHeartbeat(false);
				
				lastException = e;
				connectionErrorState = ConnectionErrorState.NoConnectionFound;
				
				reconnectOnPress = true;
				GameMgr.Instance.GetUIMgr().ShowUI("UIHeartbeatFailed");
			}

			// Runs on success and failure alike, so the next heartbeat is due a full interval
			// after this reply.
			timeSinceLastHeartbeat = DateTime.Now;
			torrobexConsole.Log("last heartbeat: " + timeSinceLastHeartbeat.ToLongTimeString());
		}

		/// <summary>
		/// Reply to a heartbeat sent with the user's number. A promo redeemer passes. Otherwise the
		/// user is moved to the unsubscribed state and the world map may show registration when not
		/// subscribed or short of load. A passing reply leaves the saved subscription state as it
		/// was.
		/// </summary>
		private void HeartbeatCallback(HTTP.Request request)
		{
			hasPendingHeartbeat = false;
			
			try
			{
				lastException = null;
				responseStatus = request.response.status;
				responseText = request.response.Text;

				bool validPromo = parseIsRedeemer(responseText);
				bool isSubbed = parseUserSubscribed(responseText);
				bool hasInsufficientLoad = parseInsufficientLoad(responseText);

				hasValidPromoInternal = validPromo;

				Debug.Log("HB: sv, hil, ir; " + isSubbed + ", " + hasInsufficientLoad + ", " + validPromo);

				if (!validPromo)
				{
					// Example: is_subscribed true with has_insufficient_load true still takes this
					// branch; is_redeemer true skips it whatever the other two flags say.
					if (!isSubbed || hasInsufficientLoad)
					{
						setAsSubscribed(false);
						
						GameMgr.GetUDM().SetInt("LanteviaRegGateHit", 1);

						worldMapWindow.CheckShowRegistration();
					}
				}
			}
			catch(Exception e)
			{
				Debug.LogError("heartbeat failed: " + e.ToString());
				lastException = e;
				connectionErrorState = ConnectionErrorState.NoConnectionFound;
				
				reconnectOnPress = true;
				GameMgr.Instance.GetUIMgr().ShowUI("UIHeartbeatFailed");
			}
		}
		
		/// <summary>
		/// Shared subscription check with three outcomes. Not subscribed and no promo shows the
		/// failure gate if showSubCheckFail allows it. Insufficient load shows the load window.
		/// Anything else hides both gates and syncs player data.
		/// </summary>
		private void SubscriptionCheckCallback(HTTP.Request request)
		{
			try
			{
				lastException = null;
				responseStatus = request.response.status;
				responseText = request.response.Text;

				bool isSubbed = parseUserSubscribed(responseText);
				bool hasInsufficientLoad = parseInsufficientLoad(responseText);
				bool validPromo = parseIsRedeemer(responseText);

				hasValidPromoInternal = validPromo;
				// Example: redeemer false, subscribed true, insufficient load false gives true;
				// the same with insufficient load true gives false; redeemer true gives true in
				// every case.
				setAsSubscribed(validPromo || (isSubbed && !hasInsufficientLoad));

				UIMgr gameUIMgr = GameMgr.Instance.GetUIMgr();

				Debug.Log("SC: sv, hil, ir; " + isSubbed + ", " + hasInsufficientLoad + ", " + validPromo);

				if (!validPromo && !isSubbed) 
				{
					// showSubCheckFail is set by apiCheckSubscription on each call, so a quiet
					// check affects only its own reply.
					if (showSubCheckFail)
					{
						gameUIMgr.ShowUI("UISubscriptionFailed");
					}
				} 
				else if (hasInsufficientLoad)
				{
					gameUIMgr.ShowUI("UIInsufficientLoad");
				} 
				else 
				{
					Debug.Log("SC success");

					gameUIMgr.HideUI("UIGateSubscription_Lantevia");
					gameUIMgr.HideUI("UIInsufficientLoad");
					SyncPlayerData();
				}
			}
			catch(Exception e)
			{
				Debug.LogError("unable to parse response: " + e.ToString());
				lastException = e;
				connectionErrorState = ConnectionErrorState.NoConnectionFound;
				GameMgr.Instance.GetUIMgr().ShowUI("UIHeartbeatFailed");
			}
		}
		
		private void GenericCallback(HTTP.Request request)
		{
			try
			{
				lastException = null;
				responseStatus = request.response.status;
				responseText = request.response.Text;
			}
			catch(Exception e)
			{
				Debug.LogError("unable to parse response: " + e.ToString());
				lastException = e;
				connectionErrorState = ConnectionErrorState.NoConnectionFound;
				GameMgr.Instance.GetUIMgr().ShowUI("UIHeartbeatFailed");
			}
		}

		//post registration callback
		private void CreateUserCallback(HTTP.Request request)
		{
			
			try
			{
				// Any game_data in the registration reply replaces local user data through
				// parseServerGameData.
				parseServerGameData(request.response.Text);
				connectionErrorState = ConnectionErrorState.NoError;

					lastException = null;
			}
			catch(Exception e)
			{
				Debug.LogError("unable to parse game data: " + e.ToString());
				lastException = e;
				connectionErrorState = ConnectionErrorState.NoConnectionFound;
				GameMgr.Instance.GetUIMgr().ShowUI("UIHeartbeatFailed");
			}
		}
		
		/// <summary>
		/// Reports the state left by whichever callback ran last, since every callback writes the
		/// same lastException field.
		/// </summary>
		public bool callSucceded()
		{
		    if (lastException == null)
		    {
		        return true;
		    }

		    return false;
		}

		/// <summary>
		/// Handles the reward POST. parsePrizeData stores the prize fields and notifies the mystery
		/// box window.
		/// </summary>
		private void RewardCallBack(HTTP.Request request)
		{
			try
			{
				lastException = null;
				responseStatus = request.response.status;
				responseText = request.response.Text;
				parsePrizeData(request.response.Text);
			}
			catch(Exception e)
			{
				Debug.LogError("unable to parse prize: " + e.ToString());
				lastException = e;
				connectionErrorState = ConnectionErrorState.NoConnectionFound;
				
				reconnectOnPress = true;
				GameMgr.Instance.GetUIMgr().ShowUI("UIHeartbeatFailed");
			}
		}

		/// <summary>
		/// Loads server game data into the user data store. Replies without game_data are ignored.
		/// A data object holding only TotalGems is refused. The access token is read before the
		/// load and written back after it, so a load that replaces local data keeps the current
		/// token.
		/// </summary>
		private void parseServerGameData(string jsonString)
		{
			Dictionary<string, object> dict = ALTMiniJSON.Json.Deserialize(jsonString) as Dictionary<string, object>;
			if (dict == null) 
			{
				torrobexConsole.LogWarning("no server game data response found");
				return;
			}
			
			if (dict.ContainsKey("game_data")) 
			{
				var currentToken = GameMgr.GetUDM().GetString("AccessToken", string.Empty);

				var gameData = (Dictionary<string, object>)dict["game_data"];

				if (gameData.ContainsKey("data")) 
				{
					var dataDict = (Dictionary<string, object>)gameData["data"];
					if (dataDict.ContainsKey("TotalGems")) {
						// One key means the data holds nothing but TotalGems; returning here skips
						// both the load and the token write-back.
						if (dataDict.Count==1){
							Debug.LogError("gamedata is from double registration: don't save");
							return;
						}
						GameMgr.GetUDM().LoadFromJSON(ALTMiniJSON.Json.Serialize(gameData), true);
					}
				}

				GameMgr.GetUDM().SetString("AccessToken", currentToken);
			}
		}
		
		/// <summary>
		/// Returns flags.hard_currency_awarded from the reply, or 0 when the reply, flags object or
		/// key is missing.
		/// </summary>
		private int parseGemsToReward(string jsonString)
		{
			int gemsToReward = 0;
			
			Dictionary<string, object> dict = ALTMiniJSON.Json.Deserialize(jsonString) as Dictionary<string, object>;
			if (dict == null) 
			{
				torrobexConsole.LogWarning("no sync response found");
				return 0;
			}
			if (dict.ContainsKey("flags")) 
			{
				var flagDict = (Dictionary<string, object>)dict["flags"];
				if(flagDict.ContainsKey("hard_currency_awarded")) 
				{
					torrobexConsole.Log("gems to reward: " + flagDict["hard_currency_awarded"]);
					gemsToReward = (int)flagDict["hard_currency_awarded"];
				}
			}
			
			return gemsToReward;
		}

		private bool parseInsufficientLoad(string jsonString)
		{
			return parseResponseString(jsonString, "has_insufficient_load");
		}

		private bool parseUserSubscribed(string jsonString) 
		{
			return parseResponseString(jsonString, "is_subscribed");
		}

		private bool parseIsRedeemer(string jsonString)
		{
			return parseResponseString(jsonString, "is_redeemer");
		}
		
		/// <summary>
		/// Reads one boolean from the reply's flags object. A reply that does not parse as a JSON
		/// object returns true. A parsed reply without flags or without the key returns false.
		/// Example: an empty body gives is_subscribed true, while {"flags":{}} gives false.
		/// </summary>
		private bool parseResponseString(string jsonString, string key) 
		{
			bool ret = false;
			
			Dictionary<string,object> dict = ALTMiniJSON.Json.Deserialize(jsonString) as Dictionary<string,object>;
			if (dict == null) 
			{
				torrobexConsole.LogWarning("no heartbeat response found");
				return true;
			}
			if (dict.ContainsKey("flags")) 
			{
				var flagDict = (Dictionary<string,object>)dict["flags"];
				if (flagDict.ContainsKey(key)) 
				{
				    torrobexConsole.Log(key + ": " + flagDict[key]);
				    ret = (bool)flagDict[key];
				}
			}
			
			return ret;
		}

		/// <summary>
		/// Arguments of the most recently started callApiRequest, kept so resendLastRequest can
		/// replay it. A call chained from a callback overwrites them.
		/// </summary>
		string url_last;
		WWWForm form_last;
		string method_last;
		RequestCallback callback_last;
		bool requiresSessionId_last, requiresAccessToken_last, waitForEnd_last, printToConsole_last;
		/// <summary>
		/// Replays the last call with its original callback, flags and form object.
		/// </summary>
		public void resendLastRequest(){
			hasPendingRequest = true;
			StartCoroutine(callApiRequest(url_last, form_last, method_last, callback_last, requiresSessionId_last, requiresAccessToken_last, waitForEnd_last, printToConsole_last));
		}
		
		/// <summary>
		/// Used when a call aborts for lack of a token or session; it re-enables the failure
		/// window's button and sets its label to "Quit Game".
		/// </summary>
		private void resetHeartbeatWindow()
		{
			heartbeatButtonReconnect.isEnabled = true;
			heartbeatButtonText.text = "Quit Game";
		}

		public void lookupUserIP()
		{
			StartCoroutine("ipLookupCoroutine");
		}

		/// <summary>
		/// Sets countryCode from the "country" field of the lookup reply. It stays null when the
		/// reply is missing, does not parse or has no such field.
		/// </summary>
		IEnumerator ipLookupCoroutine()
		{
			apiRequest = new HTTP.Request("GET", "http://ipinfo.io/json");
			hasPendingRequest = true;
			apiRequest.Send();

			while (!apiRequest.isDone)
			{
				yield return null;
			}

			countryCode = null;

			Dictionary<string, object> dict = (apiRequest.response != null) ? ALTMiniJSON.Json.Deserialize(apiRequest.response.Text) as Dictionary<string, object> : null;
			if (dict != null && dict.ContainsKey("country"))
			{
				countryCode = dict["country"].ToString();
			}
			else
			{
				countryCode = null;
			}

			Debug.Log("Country Found : " + countryCode);

			hasPendingRequest = false;
		}

		public string countryCodeFromLookup()
		{
			return countryCode;
		}

		/// <summary>
		/// Asks the telco check service which network the number is on, then swaps the connecting
		/// window for the matching subscription gate.
		/// </summary>
		IEnumerator callCheckTelco(string userMIN)
		{
			string requestUrl = string.Format(telcoChkApiUrl, telcoChkU, telcoChkPw, userMIN);

			apiRequest = new HTTP.Request("GET", requestUrl);
			apiRequest.Send();
			while (!apiRequest.isDone)
			{
				yield return null;
			}

			// A failed check (no body) falls to the default gate.
			string responseTelco = (apiRequest.response != null) ? apiRequest.response.Text : null;
			responseTelco = (responseTelco != null) ? responseTelco.Trim() : string.Empty;
			Debug.Log("Telco: " + responseTelco);

			GameMgr.Instance.GetUIMgr().HideUI("UIGateConnectingToServer");

			// Only one reply string selects a different gate window; every other value, including
			// an empty reply, shows the default gate.
			switch (responseTelco)
			{
			case "globe":
				GameMgr.Instance.GetUIMgr().ShowUI("UIGateSubscription_Lantevia_Globe");
				break;
			case "smart":
				GameMgr.Instance.GetUIMgr().ShowUI("UIGateSubscription_Lantevia");
				break;
			case "sun":
				GameMgr.Instance.GetUIMgr().ShowUI("UIGateSubscription_Lantevia");
				break;
			default:
				GameMgr.Instance.GetUIMgr().ShowUI("UIGateSubscription_Lantevia");
				break;
			}

			hasPendingRequest = false;
		}

		public bool subscriptionSuccessful = false;

		/// <summary>
		/// Sends the subscribe request. subscriptionSuccessful is cleared at the start and set only
		/// when the reply status is 200.
		/// </summary>
		IEnumerator callSubscribeGlobe(string userMIN)
		{
			subscriptionSuccessful = false;
			// Example: UserMIN "123" is sent as "0123".
			string requestUrl = string.Format(primaryApiUrl, sID, pass, "0" + userMIN);
			// The logged URL carries "***" in place of the password.
			Debug.Log("Subscribe: " + string.Format(primaryApiUrl, sID, "***", "0" + userMIN));

			apiRequest = new HTTP.Request("GET", requestUrl);
			apiRequest.Send();
			while (!apiRequest.isDone)
			{
				yield return null;
			}

			int responseStatus = apiRequest.response.status;
			Debug.Log("RESP: " + responseStatus);

			if (responseStatus == 200)
			{
				subscriptionSuccessful = true;
			}

			hasPendingRequest = false;
		}
		
		public string clientPromoCodeID = "LORVINEX";
		
		/// <summary>
		/// Redeems a promo code with the stored number (prefixed "0", or "none" when no number is
		/// stored). Code 0 marks the user subscribed, hides the gates, shows a success dialog and
		/// syncs. Codes 811 to 813 show an error text. Other codes change nothing.
		/// </summary>
		IEnumerator callRedeemPromoCodeServer(string code)
		{
			var number = GameMgr.GetUDM().GetString("UserMIN", "none");
			string url = redeemApiUrl + "?number=0" + number + "&code=" + code + "&game=" + clientPromoCodeID;

			apiRequest = new HTTP.Request("GET", url);
			apiRequest.Send();

			while (!apiRequest.isDone)
			{
				yield return null;
			}

			string jsonString = apiRequest.response.Text;
			if (jsonString != null)
			{
				Dictionary<string, object> dict = ALTMiniJSON.Json.Deserialize(jsonString) as Dictionary<string, object>;

				if (dict.ContainsKey("code"))
				{
					var responseCode = (int)dict["code"];

					Debug.Log("responseCode " + responseCode);

					switch (responseCode)
					{
					case 0:
						// Stored as DateTime.ToBinary text, which DateTime.FromBinary can turn
						// back into the same local time.
						var todayBinaryDate = DateTime.Now.ToBinary().ToString();
						GameMgr.GetUDM().SetString("PromoCodeStartDateTime", todayBinaryDate);

						setAsSubscribed(true);

						GameMgr.Instance.GetUIMgr().HideUI("UIGateSubscription_Lantevia");
						GameMgr.Instance.GetUIMgr().HideUI("UIInsufficientLoad");

						GameMgr.Instance.GetUIMgr().ShowDialog("Redeem Success!", "You now have 24-hour access!", null);

						SyncPlayerData();
						break;
					case 811:
						UpdatePromoCodeErrorText("Telco not supported");
						Debug.Log("RESPONSE : " + responseCode);
						break;
					case 812:
						UpdatePromoCodeErrorText("Invalid Code");
						Debug.Log("invalid code");
						break;
					case 813:
						UpdatePromoCodeErrorText("Invalid Parameter");
						Debug.Log("invalid parameter");
						break;
					default:
						break;
					}
				}
			}

			hasPendingRequest = false;
		}

		/// <summary>
		/// Writes the message into each non-null label in promoCodeError and activates it; a null
		/// list does nothing.
		/// </summary>
		private void UpdatePromoCodeErrorText(string str)
		{
			if (promoCodeError == null) return;

			for (int x = 0; x < promoCodeError.Count; x++)
			{
				if (promoCodeError[x] == null) continue;

				promoCodeError[x].text = str;
				promoCodeError[x].gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Written from is_redeemer by each subscription and heartbeat callback that parses it, and
		/// read through hasValidPromo.
		/// </summary>
		private bool hasValidPromoInternal = false;

		public bool hasValidPromo()
		{
			return hasValidPromoInternal;
		}

		/// <summary>
		/// Central request pipeline. It records the arguments for replay, waits for a valid access
		/// token and, if needed, a session id, then sends the request and passes it to the
		/// callback. Last it checks for a 401 reply. A failed token or session phase clears
		/// hasPendingRequest and exits before anything is sent or called back.
		/// </summary>
		IEnumerator callApiRequest(string url, WWWForm form, string method, RequestCallback callback = null, bool requiresSessionId=true, bool requiresAccessToken=true, bool waitForEnd=true, bool printToConsole = true)
		{
			timeSinceLastApiCall =  DateTime.Now;
			startCountingTimeout = true;

			url_last = url;
			form_last = form;
			method_last = method;
			callback_last = callback;
			requiresSessionId_last = requiresSessionId;
			requiresAccessToken_last = requiresAccessToken;
			waitForEnd_last = waitForEnd;
			printToConsole_last = printToConsole;
			//check if we have access token before starting request
			if(requiresAccessToken)
			{
				//request access token
				hasPendingAccessTokenRequest = true;
				Debug.Log("access token present: " + !string.IsNullOrEmpty(GameMgr.GetUDM().GetString("AccessToken", string.Empty)));
				// When the stored state is already Valid this coroutine clears the flag before
				// returning from StartCoroutine, so the wait below is skipped.
				StartCoroutine(retrieveAndCheckAccessTokenCoroutine());
				
				while(hasPendingAccessTokenRequest)
				{
					yield return new WaitForSeconds(3);
				}
				
				// This local shadows the accessTokenValid field and only decides whether to
				// continue.
				bool accessTokenValid = GameMgr.GetUDM().GetInt("AccessTokenState", 0) == (int)AccessTokenState.AccessTokenValid;
				
				if(!accessTokenValid)
				{
					hasPendingRequest = false;
					torrobexConsole.LogWarning("unable to get valid access token");
					resetHeartbeatWindow();
					yield break;
				}
			}
			
			timeSinceLastApiCall =  DateTime.Now;

			//check if we need session id before starting request
			if(requiresSessionId)
			{
				//request session id
				hasPendingSessionIdRequest = true;
				StartCoroutine(retrieveAndCheckSessionIdCoroutine());
				
				while(hasPendingSessionIdRequest)
				{
					yield return new WaitForSeconds(3);
				}
				
				//check if call successful
				if(sessionIdRetrieved)
				{
					// GET callers must already have a query string in url. Example:
					// "/game/heartbeat?flags=session&identifier=123" becomes
					// "...&identifier=123&session=abc". Other methods carry the session as a form
					// field.
					if(method == "GET")
						url += "&session=" + sessionId;
					else
						form.AddField("session", sessionId);
				}
				else
				{
					hasPendingRequest = false;
					torrobexConsole.LogWarning("unable to get valid session id");
					resetHeartbeatWindow();
					yield break;
				}
			}
			
			timeSinceLastApiCall =  DateTime.Now;

			if(printToConsole)
			{
				torrobexConsole.Log("connecting to: " + url);
				// Logs the encoded form body as UTF-8 text.
				torrobexConsole.Log("form data: " + System.Text.Encoding.UTF8.GetString(form.data));
			}
				
			apiRequest = new HTTP.Request(method, torrobexURL + url, form);
			
			// The bearer header uses the stored token, which the token phase above made valid for
			// calls that require it.
			if(requiresAccessToken)
				apiRequest.AddHeader("Authorization", "Bearer " + GameMgr.GetUDM().GetString("AccessToken", string.Empty));
			
			// Decides whether this call is skipped. Heartbeats using RunHeartbeatCallback count
			// from 0. Calls 1 to 3 raise the counter to 3 and are sent, and the 4th sees 3 >= 3,
			// is skipped and resets it. Other calls follow thisIsAFailCall.
			if(simulateFailedConnection)
			{
				callShouldFail = false;
				//special case for heartbeat
				if(callback == RunHeartbeatCallback)
				{
					if(currentHeartbeatSuccess >= successBeforeFailedHeartbeat)
					{
						callShouldFail = true;
						currentHeartbeatSuccess = 0;
					}
					else
					{
						currentHeartbeatSuccess++;
					}
				}
				else
				{
					if(thisIsAFailCall) callShouldFail = true;
				}
			}
			
			
			// A skipped call waits one frame and is never sent, so the callback receives an unsent
			// request.
			if(simulateFailedConnection && callShouldFail)
			{
				Debug.LogError("simulate error call at " + url);
				yield return null;
			}
			else
			{
				apiRequest.Send();
				while (!apiRequest.isDone)
				{
					yield return null;
				}
			}
			
			lastRequest = apiRequest;
			
			if(callback != null)
			{
				callback(lastRequest);
			}
			
			// Toggled after each non-heartbeat call, so with simulation on those calls alternate:
			// skipped, sent, skipped and so on.
			if(simulateFailedConnection && callback != RunHeartbeatCallback)
			{
				thisIsAFailCall = !thisIsAFailCall;
			}

			// The failure window is hidden only when the callback left no exception and no 401
			// restart is pending.
			if (!needsToRestart && lastException == null)
				GameMgr.Instance.GetUIMgr ().HideUI ("UIHeartbeatFailed");

			//end pending request
			if(waitForEnd)
			{
				hasPendingRequest = false;
			}

			Debug.LogWarning("Ending Call: " + url);

			if(lastRequest!=null)
			{
				try
				{
					if(lastRequest.response.status == 401)//cannot use response.Text here , cuz it could be null
					{
						// A 401 marks the token invalid and forgets the session, so the next call
						// fetches both again. needsToRestart keeps the failure window up until a
						// new token is saved.
						needsToRestart = true;
						Debug.LogError("Unauthorized Session");
						GameMgr.GetUDM().SetInt("AccessTokenState", (int)AccessTokenState.AccessTokenInvalid);
						sessionIdRetrieved = false;
						reconnectOnPress = true;
						connectionErrorState = ConnectionErrorState.UnauthorizedSession;
						GameMgr.Instance.GetUIMgr().ShowUI("UIHeartbeatFailed");
					}
				}
				catch(Exception e)
				{
					connectionErrorState = ConnectionErrorState.NoConnectionFound;
					
					lastException = e;
					Debug.LogError("exception : " + e.ToString());
				}
			}

			// Stops the timeout check once this call has finished.
			startCountingTimeout =  false;
		}
		
		/// <summary>
		/// Registers the number. It is saved locally as UserMIN before the reply arrives, and the
		/// previously-registered flags are reset. No session is required, since sessions are
		/// fetched with this number.
		/// </summary>
		public void apiCreateUser(string id)
		{
			WWWForm form = new WWWForm();
			form.AddField("game", "lorvinex");

			form.AddField("mobile_id", id);
			GameMgr.GetUDM().SetString("UserMIN", id);
			
			userPreviouslyRegistered = false;
			userPreviouslySubscribed = false;
			userPreviouslyVerified = false;

			hasPendingRequest = true;
			StartCoroutine(callApiRequest("/lantevia/register", form, "POST", CreateUserCallback, requiresSessionId:false));
		}
		
		/// <summary>
		/// Sends the verification code as a PUT; GenericCallback only records the reply.
		/// </summary>
		public void apiVerifyUser(string id, string verifycode)
		{
			WWWForm form = new WWWForm();
			form.AddField("game", "lorvinex");
			form.AddField("mobile_id", id);
			form.AddField("identifier_type", "mn");
			form.AddField("identifier", id);
			form.AddField("verify_code", verifycode);
			
			hasPendingRequest = true;
			StartCoroutine(callApiRequest("/lantevia/verify", form, "PUT", GenericCallback));
		}
		
		public void apiSubscribeUser(string id)
		{
			WWWForm form = new WWWForm();
			form.AddField("game", "lorvinex");
			form.AddField("identifier_type", "mn");
			form.AddField("identifier", id);
			
			hasPendingRequest = true;
			StartCoroutine(callApiRequest("/lantevia/client_subscribe", form, "PUT", GenericCallback));
		}

		/// <summary>
		/// Sends the local game data after a run. The local store is reloaded from the same
		/// normalized JSON, and the gem buffer is zeroed before AfterRunRequestCallback adds the
		/// reply's award.
		/// </summary>
		public void apiUpdateUserAfterRun(string id)
		{
			WWWForm form = new WWWForm();
			form.AddField("game", "lorvinex");
			form.AddField("identifier_type", "mn");
			form.AddField("identifier", id);
			form.AddField("game_data", GameMgr.GetUDM().ToJSONNormalized());

			GameMgr.GetUDM().LoadFromJSON(GameMgr.GetUDM().ToJSONNormalized(), true);
			bufferedGemsToReward = 0;
			
			hasPendingRequest = true;
			StartCoroutine(callApiRequest(string.Format("/game_user/?game=lorvinex&identifier={0}", id), form, "PUT", AfterRunRequestCallback));
		}
		
		/// <summary>
		/// Same upload as apiUpdateUserAfterRun but handled by SyncRequestCallback, which awards
		/// gems without starting another sync.
		/// </summary>
		public void apiUpdateUser(string id)
		{
			WWWForm form = new WWWForm();
			form.AddField("game", "lorvinex");
			form.AddField("identifier_type", "mn");
			form.AddField("identifier", id);
			form.AddField("game_data", GameMgr.GetUDM().ToJSONNormalized());

			GameMgr.GetUDM().LoadFromJSON(GameMgr.GetUDM().ToJSONNormalized(), true);
			bufferedGemsToReward = 0;
			
			hasPendingRequest = true;
			StartCoroutine(callApiRequest(string.Format("/game_user/?game=lorvinex&identifier={0}", id), form, "PUT", SyncRequestCallback));
		}

		/// <summary>
		/// First step of the pre-run flow: a GET of the user's server data whose callback chains
		/// the subscription heartbeat.
		/// </summary>
		public void apiUpdateUserBeforeRun(string id)
		{
			WWWForm form = new WWWForm();
			string url = "/game_user/?flags=session&flags=subscription&game=lorvinex&identifier_type=mn&identifier=" + id;
			torrobexConsole.Log("loading data from: --- " + id);
			
			hasPendingRequest = true;
			StartCoroutine(callApiRequest(url, form, "GET", RunSyncRequestCallback));
		}
		
		public void apiRetrieveLanteviaReward(string id)
		{
			WWWForm form = new WWWForm();
			form.AddField("game", "lorvinex");
			form.AddField("identifier_type", "mn");
			form.AddField("identifier", id);
			
			hasPendingRequest = true;
			StartCoroutine(callApiRequest("/lantevia/reward", form, "POST", RewardCallBack));
		}
		
		/// <summary>
		/// No callback, so the reply is only kept in lastRequest.
		/// </summary>
		public void apiSendTermsAndConditions(string id)
		{
			string url = "/lantevia/terms?game=lorvinex&identifier_type=mn&identifier=" + id;
			WWWForm form = new WWWForm();
			hasPendingRequest = true;
			StartCoroutine(callApiRequest(url, form, "GET"));
		}
		
		/// <summary>
		/// Example: with hasAlreadyResentVerificationOnce false the form sends first=true; once it
		/// is set, first=false.
		/// </summary>
		public void apiSendVerificationSMS(string id)
		{
			WWWForm form = new WWWForm();
			
			string resend;
			
			if(hasAlreadyResentVerificationOnce)
			{
				resend = "false";
			}
			else
			{
				resend = "true";
			}
			
			form.AddField("game", "lorvinex");
			form.AddField("identifier_type", "mn");
			form.AddField("identifier", id);
			form.AddField("first", resend);
			
			hasPendingRequest = true;
			StartCoroutine(callApiRequest("/lantevia/resend_code", form, "POST", GenericCallback));
		}

		
		/// <summary>
		/// With no id, sends the periodic session-less heartbeat handled by RunHeartbeatCallback.
		/// With an id, sends a flagged heartbeat for that number, needing a session, handled by
		/// HeartbeatCallback.
		/// </summary>
		public void apiCallHeartbeat(string id = null)
		{
			hasPendingHeartbeat = true;
			
			if(id == null)
			{
				torrobexConsole.Log("call heartbeat coroutine at: " + System.DateTime.Now.ToLongTimeString());
				hasPendingRequest = true;
				WWWForm form = new WWWForm();
				StartCoroutine(callApiRequest("/game/heartbeat", form, "GET", RunHeartbeatCallback, requiresSessionId:false));
			}
			else
			{
				string url = "/game/heartbeat?flags=session&flags=subscription&game=lorvinex&identifier_type=mn&identifier=" + id;
				
				torrobexConsole.Log("call heartbeat coroutine at: " + System.DateTime.Now.ToLongTimeString());
				
				hasPendingRequest = true;
				WWWForm form = new WWWForm();
				StartCoroutine(callApiRequest(url, form, "GET", HeartbeatCallback));
			}
		}
		
		/// <summary>
		/// Reachability probe: a session-less POST to the heartbeat path whose callback only
		/// records the reply.
		/// </summary>
		public void apiCheckOnline()
		{
			hasPendingHeartbeat = true;
			
			hasPendingRequest = true;
			WWWForm form = new WWWForm();
			StartCoroutine(callApiRequest("/game/heartbeat", form, "POST", CheckOnlineCallback, requiresSessionId:false));

		}
		
		public void apiGetCode()
		{
			hasPendingRequest = true;
			
			WWWForm form = new WWWForm();
			StartCoroutine(callApiRequest("/lantevia/lorvinex/promo/in_pr/get_code", form, "GET", GetCodeCallback, requiresSessionId:false));
		}

		/// <summary>
		/// Sends the code saved by GetCodeCallback for validation; CheckCodeCallback turns the
		/// reply into freeCodeResult.
		/// </summary>
		public void apiCheckCode()
		{
			WWWForm form = new WWWForm();
			form.AddField("code", PlayerPrefs.GetString("FreeLoadCode"));
			hasPendingRequest = true;
			StartCoroutine(callApiRequest("/lantevia/lorvinex/promo/in_pr/validate", form, "POST", CheckCodeCallback, requiresSessionId:false));
		}

		/// <summary>
		/// The caller picks whether a plain "not subscribed" reply shows the failure gate.
		/// </summary>
		public void apiCheckSubscription(string id, bool _showSubCheckFail = true)
		{
			string url = "/game/heartbeat?flags=session&flags=subscription&game=lorvinex&identifier_type=mn&identifier=" + id;

			hasPendingRequest = true;
			showSubCheckFail = _showSubCheckFail;
			WWWForm form = new WWWForm();
			StartCoroutine(callApiRequest(url, form, "GET", SubscriptionCheckCallback));
		}
		
		public void apiRedeemPromoCode(string code)
		{
			hasPendingRequest = true;
			StartCoroutine(callRedeemPromoCodeServer(code));
		}

		public void apiCheckTelco(string userMIN)
		{
			hasPendingRequest = true;
			StartCoroutine(callCheckTelco(userMIN));
		}
		
		public void apiSubscribeGlobe(string userMIN)
		{
			hasPendingRequest = true;
			StartCoroutine(callSubscribeGlobe(userMIN));
		}



		/// <summary>
		/// Subscription check before opening a mystery box. hasMysteryBox is set before the call
		/// whatever the reply.
		/// </summary>
		public void apiCheckSubscriptionBeforeBox(string id)
		{
			hasMysteryBox = true;
			string url = "/game/heartbeat?flags=session&flags=subscription&game=lorvinex&identifier_type=mn&identifier=" + id;
			
			hasPendingRequest = true;
			WWWForm form = new WWWForm();
			StartCoroutine(callApiRequest(url, form, "GET", SubscriptionCheckBeforeBoxCallback));
		}
		
		/// <summary>
		/// Opens the mystery box window with iswin false when the user is a redeemer, or subscribed
		/// with enough load. Otherwise it stores a bare exception so callSucceded reports failure
		/// and shows the failure window.
		/// </summary>
		private void SubscriptionCheckBeforeBoxCallback(HTTP.Request request)
		{
			try
			{
				lastException = null;
				responseStatus = request.response.status;
				responseText = request.response.Text;

				bool validPromo = parseIsRedeemer(responseText);
				bool isSubbed = parseUserSubscribed(responseText);
				bool hasInsufficientLoad = parseInsufficientLoad(responseText);

				hasValidPromoInternal = validPromo;
				setAsSubscribed(validPromo || (isSubbed && !hasInsufficientLoad));

				UIMgr gameUIMgr = GameMgr.Instance.GetUIMgr();

				Debug.Log("SCBB: sv, hil, ir; " + isSubbed + ", " + hasInsufficientLoad + ", " + validPromo);

				if (!validPromo)
				{
					if (!isSubbed || hasInsufficientLoad)
					{
						lastException = new Exception();
						reconnectOnPress = true;
						connectionErrorState = ConnectionErrorState.NoConnectionFound;
						GameMgr.Instance.GetUIMgr().ShowUI("UIHeartbeatFailed");
						return;
					}
				}

				Hashtable datas = new Hashtable();
				datas.Add("iswin", false);
				GameMgr.Instance.GetUIMgr().ShowUI("UIMysteryBox", datas);
			}
			catch(Exception e)
			{
				Debug.LogError("unable to parse response: " + e.ToString());
				lastException = e;
				reconnectOnPress = true;
				connectionErrorState = ConnectionErrorState.NoConnectionFound;
				GameMgr.Instance.GetUIMgr().ShowUI("UIHeartbeatFailed");
			}
		}
		
		/// <summary>
		/// A reply with session_id stores it in the static field, marks the session retrieved and
		/// starts the prize icon downloads. Any other parsed reply changes nothing.
		/// </summary>
		private void parseSessionToken(string jsonString)
		{
			Dictionary<string,object> dict = ALTMiniJSON.Json.Deserialize(jsonString) as Dictionary<string,object>;
			if (dict == null) 
			{
				torrobexConsole.LogWarning("Session ID response is null");
				return;
			}
			if (dict.ContainsKey("session_id")) 
			{
				sessionId = (string)dict["session_id"];
				torrobexConsole.Log("Session_id: " + sessionId);
				
				sessionIdRetrieved = true;
				RetrieveAssets();
			}
		}

		/// <summary>
		/// A reply with access_token saves the token, marks the state Valid and clears
		/// needsToRestart. Without it the state stays "being retrieved" until
		/// getAccessTokenCoroutine sets it invalid.
		/// </summary>
		private void parseAccessToken(string jsonString)
		{
			Dictionary<string,object> dict = ALTMiniJSON.Json.Deserialize(jsonString) as Dictionary<string,object>;
			if (dict == null) 
			{
				torrobexConsole.LogWarning("Access Token response is null");
				return;
			}
			if (dict.ContainsKey("access_token")) 
			{
				string accessToken = (string)dict["access_token"];
				GameMgr.GetUDM().SetString("AccessToken", accessToken);
				GameMgr.GetUDM().SetInt("AccessTokenState", (int)AccessTokenState.AccessTokenValid);
				
				accessTokenRetrieved = true;
				needsToRestart = false;
				torrobexConsole.Log("Access Token Saved");
				
			}
		}
		
		public enum FreeCodeResult
		{
			NoText,
			CodeIncorrect,
			LoadDelivered,
			GemsDelivered,
			GiftAlreadyDelivered
		}
		
		/// <summary>
		/// Holds a FreeCodeResult value as an int.
		/// </summary>
		public int freeCodeResult;
		
		private void parseCodeResult(string jsonString) {
			Dictionary<string , object> dict = ALTMiniJSON.Json.Deserialize(jsonString) as Dictionary<string,object>;
			if (dict == null) 
			{
				torrobexConsole.LogWarning("code result response is null");
				return;
			}
			if (dict.ContainsKey("status")) 
			{
				string status = (string)dict["status"];
				torrobexConsole.Log("Status: " + status);
				// A status string not listed here leaves freeCodeResult at its previous value.
				switch (status)
				{
					case "Code Available":
					freeCodeResult = (int)FreeCodeResult.NoText;
						break;
					case "Invalid Code":
					freeCodeResult = (int)FreeCodeResult.CodeIncorrect;
						break;
					case "Reward Php5":
					freeCodeResult = (int)FreeCodeResult.LoadDelivered;
						break;
					case "Reward gems":
					freeCodeResult = (int)FreeCodeResult.GemsDelivered;
						break;
					case "Already Claimed":
					freeCodeResult = (int)FreeCodeResult.GiftAlreadyDelivered;
						break;
				}
				
				torrobexConsole.Log("freeCodeResult: " + freeCodeResult);
			}
		}
		
		/// <summary>
		/// Returns the promo_code value, or null when the reply does not parse or lacks the key.
		/// </summary>
		private string parseGameCode(string jsonString) {
			string code = null;
			Dictionary<string , object> dict = ALTMiniJSON.Json.Deserialize(jsonString) as Dictionary<string,object>;
			if (dict == null) 
			{
				torrobexConsole.LogWarning("game code response is null");
				return null;
			}
			if (dict.ContainsKey("promo_code")) 
			{
				code = (string)dict["promo_code"];
				torrobexConsole.Log("Promo Code: " + code);
			}
			return code;
		}
		
		/// <summary>
		/// Stores is_real and code when present, then notifies the mystery box window even if
		/// neither key was in the reply.
		/// </summary>
		private void parsePrizeData(string jsonString)
		{
			Dictionary<string,object> dict = ALTMiniJSON.Json.Deserialize(jsonString) as Dictionary<string,object>;
			if (dict == null) 
			{
				torrobexConsole.LogWarning("Reward response is null");
				return;
			}
			
			if(dict.ContainsKey("is_real"))
			{
				isRealPrize = (bool)dict["is_real"];
				torrobexConsole.Log("Is Real Prize: " + isRealPrize);
			}
			
			if(dict.ContainsKey("code"))
			{
				prizeCode = (string)dict["code"];
				torrobexConsole.Log("code:" + prizeCode);
			}
			
			mysteryboxWindow.OnPrizeRetrieveSuccess();
		}
		
		public bool isRealPrize;
		public string prizeCode;

		public void RetrieveAssets()
		{
			StartCoroutine("RetrieveAssetsCoroutine");
		}

		/// <summary>
		/// Downloads one icon per prize entry in the "Prizes" resource, each finishing before the
		/// next starts.
		/// </summary>
		IEnumerator RetrieveAssetsCoroutine()
		{
			foreach (InfoPrize info in Resources.Load<DataPrize>("Prizes").infos)
			{
				yield return StartCoroutine(DownloadIcon(info.icon));
			}
		}

		/// <summary>
		/// Saves an icon under persistentDataPath at the same relative path. Files already on disk
		/// are skipped, the folder is created if needed, and the downloaded texture is re-encoded
		/// as PNG before writing.
		/// </summary>
		IEnumerator DownloadIcon(string path)
		{
			string destFile = System.IO.Path.Combine(Application.persistentDataPath, path);
			string destDir = System.IO.Path.GetDirectoryName(destFile);


			if (System.IO.File.Exists(destFile))
			{
				yield break;
			}

			if (!System.IO.Directory.Exists(destDir))
			{
				System.IO.Directory.CreateDirectory(destDir);
			}

			WWW www = new WWW(torrobexURL + "/media/" + path);
			yield return www;

			if (www.texture != null)
			{
				var bytes = www.texture.EncodeToPNG();

				System.IO.File.WriteAllBytes(destFile, bytes);
				Util.Log("Downloaded " + destFile);
			}
		}
		
		public void apiRetrieveSession(string id)
		{
			StartCoroutine(retrieveSessionCoroutine(id));
		}
		
		/// <summary>
		/// Posts the number with a bearer token to get a session id. Whatever happens while reading
		/// the reply, sessionIdBeingRetrieved is cleared at the end so the poll in
		/// retrieveAndCheckSessionIdCoroutine stops.
		/// </summary>
		private IEnumerator retrieveSessionCoroutine(string identifier)
		{
			string accessToken = GameMgr.GetUDM().GetString("AccessToken", string.Empty);
			string url = torrobexURL + "/game/session";
			
			WWWForm form = new WWWForm();
			form.AddField("game", "lorvinex");
			form.AddField("identifier_type", "mn");
			form.AddField("identifier", identifier);
			

			Debug.Log("accessToken present = " + !string.IsNullOrEmpty(accessToken));

			Hashtable headers = new Hashtable();
			WWWHeaders.AddAccessTokenHeader(headers, accessToken);

			
			torrobexConsole.Log("connecting to: " + url);
			torrobexConsole.Log("post data: " + System.Text.Encoding.UTF8.GetString(form.data));

			HTTP.Request request = new HTTP.Request("POST", url, form);
			request.AddHeader("Authorization", "Bearer " + accessToken);
			request.Send();
			
			while (!request.isDone)
			{
				yield return null;
			}
			try
			{
				lastException = null;
				responseStatus = request.response.status;
				responseText = request.response.Text;
				parseSessionToken(request.response.Text); 
			}
			catch(Exception e)
			{
				Debug.LogError("unable to parse session: " + e.ToString());
				lastException = e;
				connectionErrorState = ConnectionErrorState.NoConnectionFound;
				
				reconnectOnPress = true;
				GameMgr.Instance.GetUIMgr().ShowUI("UIHeartbeatFailed");
			}
			
			sessionIdBeingRetrieved = false;
		}
		
		/// <summary>
		/// During the run state, hides the start button and loadout while the pre-run sync runs;
		/// RunCheckCallback shows them again when the check passes.
		/// </summary>
		public void checkRegistrationBeforeRun()
		{
			UserDataMgr gdm = GameMgr.GetUDM();
			string currentUserMIN = gdm.GetString("UserMIN", string.Empty);

			if (GameMgr.Instance.GetGameStateMgr().GetCurrentStateName() == "run")
			{
				NGUITools.SetActive(runStartButtonObject, false);
				GameMgr.Instance.GetUIMgr().HideUI("UIRunLoadout");
			}

			apiUpdateUserBeforeRun(currentUserMIN);
		}

		/// <summary>
		/// UISummaryBeingShown is raised before the after-run upload is sent.
		/// </summary>
		public void checkDataSavedBeforeRunSummary()
		{
			UserDataMgr gdm = GameMgr.GetUDM();
			string currentUserMIN = gdm.GetString("UserMIN", string.Empty);

			UISummaryBeingShown = true;
			apiUpdateUserAfterRun(currentUserMIN);
		}

		/// <summary>
		/// Final pre-run gate. A user who is neither a redeemer nor subscribed with enough load
		/// gets a stored exception, the failure window and the "verified" state. Otherwise the run
		/// loadout and start button return and heartbeat polling restarts.
		/// </summary>
		private void RunCheckCallback(HTTP.Request request)
		{
			try
			{
				lastException = null;
				responseStatus = request.response.status;
				responseText = request.response.Text;

				bool ret = parseIsRedeemer(responseText);
				bool isSubbed = parseUserSubscribed(responseText);
				bool hasInsufficientLoad = parseInsufficientLoad(responseText);

				hasValidPromoInternal = ret;
				setAsSubscribed(ret || (isSubbed && !hasInsufficientLoad));

				UIMgr gameUIMgr = GameMgr.Instance.GetUIMgr();

				Debug.Log("RC: sv, hil, ir; " + isSubbed + ", " + hasInsufficientLoad + ", " + ret);

				if (!ret)
				{
					if (!isSubbed || hasInsufficientLoad)
					{
						lastException = new Exception();
						reconnectOnPress = true;
						connectionErrorState = ConnectionErrorState.NoConnectionFound;
						GameMgr.Instance.GetUIMgr().ShowUI("UIHeartbeatFailed");
						PlayerPrefs.SetString("LanteviaSubscribedState", "verified");
						return;
					}
				}

				if (GameMgr.Instance.GetGameStateMgr().GetCurrentStateName() == "run")
				{
					gameUIMgr.ShowUI("UIRunLoadout");
					NGUITools.SetActive(runStartButtonObject, true);
					runStartButton.isEnabled = true;
				}


				startHeartbeat(true);
			}
			catch(Exception e)
			{
				Debug.LogError("unable to parse response: " + e.ToString());
				lastException = e;
				reconnectOnPress = true;
				connectionErrorState = ConnectionErrorState.NoConnectionFound;
				GameMgr.Instance.GetUIMgr().ShowUI("UIHeartbeatFailed");
			}
		}
		
		/// <summary>
		/// Reads the reply kept in lastRequest, so a call must have finished first. A detail of
		/// exactly "GameUser already exists." marks the user as registered. verified and subscribed
		/// are copied when present and logged as missing otherwise.
		/// </summary>
		public void checkRegistrationStatus()
		{
			Dictionary<string,object> dict = ALTMiniJSON.Json.Deserialize(lastRequest.response.Text) as Dictionary<string,object>;
			
			if (dict == null) 
			{
				torrobexConsole.LogWarning("last response is null");
				return;
			}
			
			if (dict.ContainsKey("detail")) 
			{
				userPreviouslyRegistered = ((string)dict["detail"]).Equals("GameUser already exists.");
				torrobexConsole.Log("User Exists: " + userPreviouslyRegistered);
			}
			
			if (dict.ContainsKey("verified")) 
			{
				userPreviouslyVerified = (bool)dict["verified"];
				torrobexConsole.Log("Verified: " + userPreviouslyVerified);
			}
			else
			{
				torrobexConsole.LogWarning("response missing 'verified'");
			}
			
			if (dict.ContainsKey("subscribed")) 
			{
				userPreviouslySubscribed = (bool)dict["subscribed"];
				torrobexConsole.Log("Subscribed: " + userPreviouslySubscribed);
			}
			else
			{
				torrobexConsole.LogWarning("response missing 'subscribed'");
			}

		}
		
		/// <summary>
		/// Keeps two stores in step. Subscribed clears LanteviaRegGateHit and saves "subscribed" in
		/// PlayerPrefs; unsubscribed saves "verified" and sets the gate flag to 1.
		/// </summary>
		public void setAsSubscribed(bool subscribed)
		{
			if(subscribed)
			{
				GameMgr.GetUDM().SetInt("LanteviaRegGateHit", 0);
				PlayerPrefs.SetString("LanteviaSubscribedState", "subscribed");
			}
			else
			{
				PlayerPrefs.SetString("LanteviaSubscribedState", "verified");
				Debug.Log("gate turned on");

				GameMgr.GetUDM().SetInt("LanteviaRegGateHit", 1);
			}
		}	

		// Update is called once per frame
		void Update () {
			// These logging switches are set again on every frame.
			HTTP.Request.VerboseLogging = true;
			HTTP.Request.LogAllRequests = true;

			if(checkInternetStatus)
			{
				CheckInternetStatus();
			}

			if(startCountingTimeout)
			{
				checkSessionTimeout();
			}
		}

		/// <summary>
		/// Example: with secondsBeforeTimeout 20 and the last phase started at 12:00:00, every
		/// frame after 12:00:20 shows UIHeartbeatFailed until the call ends.
		/// </summary>
		void checkSessionTimeout()
		{
			DateTime timeNow = DateTime.Now;
			bool timeOut = false;
			
			if((timeNow-timeSinceLastApiCall).TotalSeconds > secondsBeforeTimeout)
			{
				timeOut = true;
			}
			
			if(timeOut)
			{
				GameMgr.Instance.GetUIMgr().ShowUI("UIHeartbeatFailed");
			}
		}

		void CheckInternetStatus()
		{
			DateTime timeNow = DateTime.Now;
			// Uses >= so an interval of 0 fires on every frame with no heartbeat pending.
			bool timeOut = (timeNow - timeSinceLastHeartbeat).TotalSeconds >= heartbeatFrequencyInSeconds;
			if(timeOut && !hasPendingHeartbeat)
			{
				// Passing no id sends the session-less heartbeat handled by RunHeartbeatCallback.
				apiCallHeartbeat();
			}
		}

		void Awake()
		{
			instance = this;
		}
		
		/// <summary>
		/// Uploads with the stored UserMIN through the after-run path; the empty string is sent
		/// when none is stored.
		/// </summary>
		public void SyncPlayerDataAfterRun()
		{

			string currentUserMIN = GameMgr.GetUDM().GetString("UserMIN", string.Empty);
			apiUpdateUserAfterRun(currentUserMIN);
		}
		
		public void SyncPlayerData()
		{
			string currentUserMIN = GameMgr.GetUDM().GetString("UserMIN", string.Empty);
			apiUpdateUser(currentUserMIN);
		}
		
		/// <summary>
		/// Sends the flagged heartbeat for the stored number, judged by HeartbeatCallback.
		/// </summary>
		public void CallHeartbeat()
		{
			
			string currentUserMIN = GameMgr.GetUDM().GetString("UserMIN", string.Empty);
			apiCallHeartbeat(currentUserMIN);
		}
	}
}
