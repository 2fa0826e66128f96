// Pause, settings, dialogs, tutorials and the cheat panel.
using UnityEngine;

namespace LORVINEX.Host
{
	public static class MenuScreens
	{
		public static void Build(GameObject uiRoot)
		{
			QualityAdjuster quality = uiRoot.AddComponent<QualityAdjuster>();
			quality.Quality0Size = new Vector2(480, 320);
			quality.Quality1Size = new Vector2(800, 480);
			Make.Child<FacebookConnectScript>(null, "FacebookConnect");

			// BuildWorldMap must run before BuildSettings, which keeps the globe it returns in
			// settings.globeCont. The map panel must already be under uiRoot, or Find returns null
			// and this throws.
			GlobeController globe = BuildWorldMap(uiRoot.transform.Find("UIWorldMap").gameObject);
			BuildSettings(uiRoot, globe);

			UICredits credits = Make.Panel<UICredits>(uiRoot, "UICredits");
			Make.Label(credits.gameObject, "Label", "Credits");
			Make.Button(credits.gameObject, "Back", credits, "OnCancel");

			UIWebView web = Make.Panel<UIWebView>(uiRoot, "UIWebView");
			web.urlLabel = Make.Label(web.gameObject, "Url", "");
			Make.Button(web.gameObject, "Back", web, "OnCancel");

			UIQuitPrompt quit = Make.Panel<UIQuitPrompt>(uiRoot, "UIQuitPrompt");
			Make.Label(quit.gameObject, "Label", "Quit the game?");
			Make.Button(quit.gameObject, "Yes", quit, "OnYesBtn");
			Make.Button(quit.gameObject, "No", quit, "OnCancel");

			// Show wires yes, no and ok.
			UIDialog dialog = Make.Panel<UIDialog>(uiRoot, "UIDialog");
			dialog.title = Make.Label(dialog.gameObject, "Title", "");
			dialog.body = Make.Label(dialog.gameObject, "Body", "");
			dialog.yesBtn = Make.Button(dialog.gameObject, "Yes", null, null);
			dialog.noBtn = Make.Button(dialog.gameObject, "No", null, null);
			dialog.okBtn = Make.Button(dialog.gameObject, "OK", null, null);

			UITooltip tooltip = Make.Panel<UITooltip>(uiRoot, "UITooltip");
			tooltip.label = Make.Label(tooltip.gameObject, "Label", "");

			// Its groups: a box of advice and a "tap" prompt.
			UITutorial tutorial = Make.Panel<UITutorial>(uiRoot, "UITutorial");
			foreach (string name in new string[] { "Box", "Tap" })
			{
				GameObject group = Make.Child(tutorial.gameObject, name);
				Make.Label(group, "Label1", "");
				Make.Label(group, "Label2", "");
			}

			UIPause pause = Make.Panel<UIPause>(uiRoot, "UIPause");
			Make.Button(pause.gameObject, "Continue", pause, "OnContinue");
			Make.Button(pause.gameObject, "Retry", pause, "OnRetry");
			Make.Button(pause.gameObject, "WorldMapButton", pause, "OnQuit");

			BuildCheat(uiRoot);
		}

		/// <summary>
		/// The world map's settings and cheat buttons, its saved-value labels, a debug line shown
		/// while EnableDebugDisplay is set, and the background globe.
		/// </summary>
		private static GlobeController BuildWorldMap(GameObject map)
		{
			UIWorldMap worldMap = map.GetComponent<UIWorldMap>();
			// Handlers are named by string, so each name must match a method on its target; a
			// rename there is not caught when compiling.
			Make.Button(map, "Settings", worldMap, "OnSettings");
			Make.Button(map, "Cheat", worldMap, "OnCheat");
			Make.Label(map, "Coins", "").gameObject.AddComponent<TotalCoinsUpdater>();
			PrefsLabel(map, "Gems", PrefsTypes.TotalGems, "Gems ");
			PrefsLabel(map, "Level", PrefsTypes.PlayerLevel, "Level ");

			PrefsEnableGO debug = Make.Child<PrefsEnableGO>(map, "Debug");
			debug.prefName = "EnableDebugDisplay";
			// go is the Info label itself, not the Debug group, and DisableOnGold goes on that
			// same label; the Goals label stays outside go.
			debug.go = PrefsLabel(debug.gameObject, "Info", PrefsTypes.PlayCount, "Plays ").gameObject;
			debug.go.AddComponent<DisableOnGold>();
			Make.Label(debug.gameObject, "Goals", "").gameObject.AddComponent<GoalsDebugUpdater>();

			return Make.Child<GlobeController>(map, "Globe");
		}

		private static PrefsIntLabel PrefsLabel(GameObject parent, string name, string prefName, string prefix)
		{
			PrefsIntLabel label = Make.Label(parent, name, "").gameObject.AddComponent<PrefsIntLabel>();
			label.prefName = prefName;
			label.prefix = prefix;
			return label;
		}

		private static void BuildSettings(GameObject uiRoot, GlobeController globe)
		{
			UISettings settings = Make.Panel<UISettings>(uiRoot, "UISettings");
			GameObject go = settings.gameObject;
			settings.globeCont = globe;
			GameObject music = Make.Button(go, "Music", settings, "OnMusicMute").gameObject;
			settings.musicOnIcon = Make.Label(music, "MusicOn", "Music on").gameObject;
			settings.musicOffIcon = Make.Label(music, "MusicOff", "Music off").gameObject;
			GameObject sfx = Make.Button(go, "Sfx", settings, "OnSfxMute").gameObject;
			settings.sfxOnIcon = Make.Label(sfx, "SfxOn", "Sound on").gameObject;
			settings.sfxOffIcon = Make.Label(sfx, "SfxOff", "Sound off").gameObject;
			// Made with no click target; only the loginBtn field ties this button to UISettings.
			settings.loginBtn = Make.Button(go, "Login", null, null);
			settings.loginLabel = Make.Label(settings.loginBtn.gameObject, "Label", "");
			settings.likeBtn = Make.Button(go, "Like", settings, "OnFBLike");
			settings.likeLabel = Make.Label(settings.likeBtn.gameObject, "Label", "Like");
			Make.Button(go, "Credits", settings, "OnCredits");
			Make.Button(go, "Feedback", settings, "OnFeedback");
			Make.Button(go, "Terms", settings, "OnTOCHyperlink");
			Make.Button(go, "ResetData", settings, "OnResetData");
			Make.Button(go, "Back", settings, "OnCancel");
			Make.Label(go, "Version", "").gameObject.AddComponent<VersionLabel>();

			// The yes delegates name UISettings methods by string, so "ResetData" and "FBLogout"
			// must keep matching those methods.
			settings.confirmResetDataDialog.title = "Reset Data";
			settings.confirmResetDataDialog.body = "Erase all saved progress?";
			settings.confirmResetDataDialog.yesDelegates = new EventDelegate[] { new EventDelegate(settings, "ResetData") };
			settings.confirmLogoutDialog.title = "Log Out";
			settings.confirmLogoutDialog.body = "Log out of Facebook?";
			settings.confirmLogoutDialog.yesDelegates = new EventDelegate[] { new EventDelegate(settings, "FBLogout") };
		}

		/// <summary>
		/// The cheat panel: UICheat clones the hidden button source into the grid when first shown.
		/// </summary>
		private static void BuildCheat(GameObject uiRoot)
		{
			UICheat cheat = Make.Panel<UICheat>(uiRoot, "UICheat");
			cheat.scrollView = Make.Child<UIScrollView>(cheat.gameObject, "Scroll");
			cheat.grid = Make.Child<UIGrid>(cheat.scrollView.gameObject, "Grid");
			// Four buttons a row: ten cloned buttons fill three rows, the last holding two.
			cheat.grid.maxPerLine = 4;
			// Each clone takes this 200 by 40 size and the Label child below.
			UISprite source = Make.Child<UISprite>(cheat.gameObject, "CheatButton");
			source.width = 200;
			source.height = 40;
			source.gameObject.AddComponent<UIButton>();
			Make.Label(source.gameObject, "Label", "");
			// Kept inactive so the source itself never shows in the panel.
			source.gameObject.SetActive(false);
			cheat.buttonSource = source.gameObject;
			Make.Button(cheat.gameObject, "Back", cheat, "OnBackButton");
		}
	}
}
