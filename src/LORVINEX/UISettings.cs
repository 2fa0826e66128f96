/*
 * Runs the settings screen: it toggles music and sound effects through the audio manager and
 * mirrors each state on a pair of on/off icons. It also switches the login button between connect
 * and log-out handlers, following the login state. OnEnable registers for connection-change
 * notifications and stops the background globe; OnDisable undoes both. Reset and logout go through
 * confirmation dialogs, and the remaining handlers open web pages or the credits and send named
 * events through GA.Analytics.
 */
using System.Collections;
using UnityEngine;

namespace LORVINEX
{
public class UISettings : UIBase
{
	/// <summary>
	/// Cached in OnEnable; the mute handlers return early while it is null, so they do nothing if
	/// OnEnable returned before reaching the cache.
	/// </summary>
	private AudioMgr audioMgr;
	public GameObject sfxOnIcon;
	public GameObject sfxOffIcon;
	public GameObject musicOnIcon;
	public GameObject musicOffIcon;
	public UILabel loginLabel;
	public UIButton loginBtn;
	public UILabel likeLabel;
	public UIButton likeBtn;
	public GlobeController globeCont;		// Background globe controller.
	/// <summary>
	/// Shown by OnResetData and OnFBDisconnect; showing the dialog does not itself reset data or
	/// log out.
	/// </summary>
	public DataDialog confirmResetDataDialog = new DataDialog();
	public DataDialog confirmLogoutDialog = new DataDialog();
	public string feedbackURL = "http://feedback.example/survey";
	public string facebookLikeURL = "https://www.facebook.com/examplegame";

	public UISettings() {}

	private void OnEnable()
	{
		// Returning here skips the listener, the login button sync, the globe and the icons all at
		// once.
		if (GetNotifyMgr() == null || GetUserDataMgr() == null) {
			return;
		}
		GetNotifyMgr().AddListener(NotifyType.FBConnectStatusChange, OnFBConnectionChange);
		// Syncs the button with the current login state, since notifications only report later
		// changes.
		SwitchFBLoginBtn(GetUserDataMgr().IsFBLoggedIn());

		if (globeCont != null) {
			// The globe stays still while settings are open; OnDisable turns rotation back on.
			globeCont.EnableRotation(false);
		}

		audioMgr = GetAudioMgr();
		if (audioMgr == null) {
			return;
		}
		// Each on/off pair keeps exactly one icon active.
		musicOnIcon.SetActive(audioMgr.IsBGMusicEnabled());
		musicOffIcon.SetActive(!audioMgr.IsBGMusicEnabled());
		sfxOnIcon.SetActive(audioMgr.IsSfxEnabled());
		sfxOffIcon.SetActive(!audioMgr.IsSfxEnabled());
	}

	private void OnDisable()
	{
		if (GetNotifyMgr() == null) {
			return;
		}
		// Pairs with the AddListener in OnEnable, so a closed screen no longer rewrites the
		// button.
		GetNotifyMgr().RemoveListener(NotifyType.FBConnectStatusChange, OnFBConnectionChange);
		if (globeCont != null) {
			globeCont.EnableRotation(true);
		}
	}

	public void OnMusicMute()
	{
		if (audioMgr == null) {
			return;
		}
		// Flips the setting, then reads it back so the icons show what the manager reports.
		audioMgr.SetEnableBGMusic(!audioMgr.IsBGMusicEnabled());
		musicOnIcon.SetActive(audioMgr.IsBGMusicEnabled());
		musicOffIcon.SetActive(!audioMgr.IsBGMusicEnabled());
	}

	public void OnSfxMute()
	{
		if (audioMgr == null) {
			return;
		}
		audioMgr.SetEnableSfx(!audioMgr.IsSfxEnabled());
		sfxOnIcon.SetActive(audioMgr.IsSfxEnabled());
		sfxOffIcon.SetActive(!audioMgr.IsSfxEnabled());
	}

	public void OnCredits()
	{
		if (GetUIMgr() == null) {
			return;
		}
		GetUIMgr().ShowUI("UICredits");
	}

	public void OnFBConnect()
	{
		FacebookConnectScript.Instance.fbLoginCalled();
	}

	public void OnFBDisconnect()
	{
		if (GetUIMgr() == null) {
			return;
		}
		GetUIMgr().ShowDialog(confirmLogoutDialog);
		GA.Analytics.EventDataBegin();
		GA.Analytics.EventSetName("complete.facebook.logout.settings");
		GA.Analytics.EventDataEnd();
	}

	public void OnResetData()
	{
		if (GetUIMgr() == null) {
			return;
		}
		GetUIMgr().ShowDialog(confirmResetDataDialog);		
	}

	public void OnFBLike()
	{
		Application.OpenURL(facebookLikeURL);
		GameMgr.GetUDM().SetInt("FacebookLikeState", 1);		// User returned from visiting Facebook page, so it's at least at state "Visited"		
		GA.Analytics.EventDataBegin();
		GA.Analytics.EventSetName("complete.facebook.like");
		GA.Analytics.EventDataEnd();
	}

	public void OnFeedback()
	{
		Application.OpenURL(feedbackURL);
		UserDataMgr.RateFeedback();
		GA.Analytics.EventDataBegin();
		GA.Analytics.EventSetName("complete.feedback.settings");
		GA.Analytics.EventDataEnd();
	}

	public void OnRestorePurchases()
	{
	}

	public void ResetData()
	{
		if (GetUserDataMgr() == null || GetGameStateMgr() == null) {
			return;
		}
		// Logs out first, then wipes the save, restarts the music and closes the screen.
		FBLogout();
		GetUserDataMgr().ResetSaveData();
		audioMgr.RestartBGMusic();

		Hide();
	}
	
	public void FBLogout() 
	{
		FacebookConnectScript.Instance.fbLogoutCalled();
	}

	public void OnFBConnectionChange(Notify n)
	{
		// Only a notification whose data has a "loggedin" entry changes the button; the entry is
		// cast straight to bool.
		if (loginBtn == null || loginLabel == null 
		    || n == null || n.data == null || !n.data.ContainsKey("loggedin")) {
			return;
		}
		SwitchFBLoginBtn((bool)n.data["loggedin"]);
	}

	private void SwitchFBLoginBtn(bool loggedIn)
	{
		if (loginBtn == null || loginLabel == null) {
			return;
		}
		if (loggedIn) {
			loginLabel.text = "Log Out";
			// The list is cleared before adding, so the button never holds handlers from both
			// states at once. Logged in gives the single handler OnFBDisconnect. Logged out gives
			// two handlers, OnFBConnect and then OnSettingsLoginCalled.
			loginBtn.onClick.Clear();
			loginBtn.onClick.Add(new EventDelegate(OnFBDisconnect));
		}
		else {
			loginLabel.text = "Connect";
			loginBtn.onClick.Clear();
			loginBtn.onClick.Add(new EventDelegate(OnFBConnect));
			loginBtn.onClick.Add(new EventDelegate(FacebookConnectScript.Instance.OnSettingsLoginCalled));
		}
	}

	public void OnTOCHyperlink()
	{
		if (GetUIMgr() != null) {
			// The page address is passed to UIWebView under the "url" key of its parameter table.
			Hashtable param = new Hashtable();
			param.Add("url", "http://terms.example/LORVINEX/termsandconditions.html");
			GetUIMgr().ShowUI("UIWebView", param);	
		}
	}
}
}	//namespace
