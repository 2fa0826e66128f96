// The scene as the editor would have saved it: GameMgr with its managers and data, the platform
// manager, and "UI Root" with every screen; then the modes' scenes and prefabs, registered by name.
using UnityEngine;

namespace LORVINEX.Host
{
	public static class World
	{
		/// <summary>
		/// An empty world with saved data from prefsPath, then the game's scene. serverUrl is the
		/// platform server.
		/// </summary>
		public static void Build(string prefsPath, string serverUrl)
		{
			EngineHost.Reset(prefsPath);

			// The screens exist before GameMgr, whose Start hands "UI Root" to UIMgr.
			GameObject uiRoot = new GameObject("UI Root");
			BuildBootScreens(uiRoot);
			RunScene.BuildScreens(uiRoot);
			RobotScene.BuildScreens(uiRoot);
			RewardScreens.Build(uiRoot);
			MenuScreens.Build(uiRoot);
			PlatformScreens.Build(uiRoot);

			GameObject goPlatform = new GameObject("TorrobexPlatformMgr");
			TorrobexPlatformMgr platform = goPlatform.AddComponent<TorrobexPlatformMgr>();
			platform.getPromoCode = true;

			// Its inspector field is set before its Awake, where UserDataMgr reads the starting values.
			GameObject goGame = new GameObject("GameMgr");
			goGame.SetActive(false);
			GameMgr game = goGame.AddComponent<GameMgr>();
			game.dataConstants = Resources.Load<DataConstants>("DataConstants");
			goGame.SetActive(true);
			RunScene.Register(game);
			RobotScene.Register(game);
			PlatformScreens.Connect(platform, serverUrl);
		}

		private static void BuildBootScreens(GameObject uiRoot)
		{
			UISplash splash = Make.Panel<UISplash>(uiRoot, "UISplash");
			splash.gameObject.SetActive(true);
			splash.interval = 0.5f;
			UIWidget studio = Make.Child<UIWidget>(splash.gameObject, "Studio");
			TweenAlpha fadeIn = studio.gameObject.AddComponent<TweenAlpha>();
			fadeIn.duration = 0.5f;
			TweenAlpha fadeOut = studio.gameObject.AddComponent<TweenAlpha>();
			fadeOut.from = 1f;
			fadeOut.to = 0f;
			fadeOut.duration = 0.5f;
			fadeOut.tweenGroup = 1;
			splash.screens = new UIWidget[] { studio };

			Make.Panel<UILoading>(uiRoot, "UILoading");

			UIMainMenu menu = Make.Panel<UIMainMenu>(uiRoot, "UIMainMenu");
			menu.startButtonGroup = Make.Child(menu.gameObject, "StartGroup");
			menu.startButton = Make.Button(menu.startButtonGroup, "Start", menu, "OnStartGame");
			menu.startButton.isEnabled = false;
			NGUITools.SetActive(menu.startButtonGroup, false);

			Make.Panel<UIWorldMap>(uiRoot, "UIWorldMap");
		}
	}
}
