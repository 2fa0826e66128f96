// The scene parts of the run mode: the Run_release scene, the run's prefabs and data, and its screens.
using UnityEngine;

namespace LORVINEX.Host
{
	public static class RunScene
	{
		// The run episodes of the scene's _DataRuns, _DataCity00 onwards.
		private static readonly string[] cities = { "City 1", "City 2" };

		public static void BuildScreens(GameObject uiRoot)
		{
			// Each episode's button on the world map, and on the main menu's episode select.
			UIWorldMap map = uiRoot.transform.Find("UIWorldMap").GetComponent<UIWorldMap>();
			UIMainMenu menu = uiRoot.transform.Find("UIMainMenu").GetComponent<UIMainMenu>();
			Make.Button(menu.gameObject, "Episodes", menu, "OnStartMPGame");
			UIEpSelect episodes = Make.Panel<UIEpSelect>(uiRoot, "UIEpSelect");
			for (int i = 0; i < cities.Length; i++)
			{
				// The index i is passed to OnRun and OnEpisode on click.
				Make.Label(Make.Button(map.gameObject, "Run" + i, map, "OnRun", i).gameObject, "Label", cities[i]);
				Make.Label(Make.Button(episodes.gameObject, "Episode" + i, episodes, "OnEpisode", i).gameObject, "Label", cities[i]);
			}
			Make.Button(episodes.gameObject, "Close", episodes, "OnCancel");

			UIHUD hud = Make.Panel<UIHUD>(uiRoot, "UIHUD");
			PrefsLabel(hud.gameObject, "Coins", PrefsTypes.CurrentCoins, "(c)");
			PrefsLabel(hud.gameObject, "Distance", PrefsTypes.RunPlayerDistance, "m");
			Make.Button(hud.gameObject, "Pause", hud, "OnPause");
			hud.hudText = Make.Child<HUDText>(hud.gameObject, "FloatingText");
			hud.tutorialLabel = Make.Label(hud.gameObject, "TutorialText", "");
			hud.powerUpLabel = Make.Label(hud.gameObject, "PowerUp", "");
			hud.goalLabel = Make.Label(hud.gameObject, "Goal", "");

			UITapToStart tap = Make.Panel<UITapToStart>(uiRoot, "UITapToStart");
			Make.Label(tap.gameObject, "Label", "Tap to start");

			UIRunLoadout loadout = Make.Panel<UIRunLoadout>(uiRoot, "UIRunLoadout");
			loadout.boosts = Resources.Load<DataRunBoosts>("RunBoosts");
			// One button per boost in itemSet; a missing RunBoosts asset makes Load return null
			// and this throws.
			loadout.boostButtons = new UIButton[loadout.boosts.itemSet.Count];
			for (int i = 0; i < loadout.boostButtons.Length; i++)
			{
				loadout.boostButtons[i] = Make.Button(loadout.gameObject, "Boost" + i, loadout, "OnBoost");
				Make.Label(loadout.boostButtons[i].gameObject, "Label", "");
			}
			Make.Button(loadout.gameObject, "Play", loadout, "OnPlay");

			UIRevive revive = Make.Panel<UIRevive>(uiRoot, "UIRevive");
			revive.costLabel = Make.Label(revive.gameObject, "Cost", "");
			Make.Child<UISlider>(revive.gameObject, "ReviveProgressBar").gameObject.AddComponent<UIReviveProgress>();
			Make.Button(revive.gameObject, "Revive", revive, "OnRevive");
			Make.Button(revive.gameObject, "Skip", revive, "OnSkip");
			Make.Button(revive.gameObject, "Store", revive, "OnCoinsStore");

			// The platform moves RunSummaryWindow away while it saves the run.
			UIRunSummary summary = Make.Panel<UIRunSummary>(uiRoot, "UIRunSummary");
			GameObject window = Make.Child(summary.gameObject, "RunSummaryWindow");
			PrefsLabel(window, "Coins", PrefsTypes.CurrentCoins, "(c)");
			PrefsLabel(window, "Distance", PrefsTypes.RunPlayerDistance, "m");
			Make.Button(window, "Continue", summary, "OnContinue");
		}

		/// <summary>
		/// The platform's links to the run screens, the run data on GameMgr, the prefabs of
		/// ResourcesData and the Run_release scene.
		/// </summary>
		public static void Register(GameMgr game)
		{
			Transform ui = GameObject.Find("UI Root").transform;
			TorrobexPlatformMgr platform = TorrobexPlatformMgr.Instance;
			// These paths are names given in BuildScreens, which must run first.
			platform.RunSummaryWindow = ui.Find("UIRunSummary/RunSummaryWindow").gameObject;
			platform.runStartButton = ui.Find("UIRunLoadout/Play").GetComponent<UIButton>();
			platform.runStartButtonObject = platform.runStartButton.gameObject;

			// The templates are all made between BeginPrefab and EndPrefab; the data objects and
			// the scene come after it.
			EngineHost.BeginPrefab();
			GameObject magnet = PowerUp("PowerUp_Magnet");
			GameObject enemy = EnemyPrefab("Enemy00", -1f);
			GameObject enemyAir = EnemyPrefab("EnemyAir00", -2f);
			GameObject laser = new GameObject("Laser");
			laser.AddComponent<Projectile>().speed = 15f;
			laser.AddComponent<Rigidbody2D>().gravityScale = 0f;
			Make.Box(laser, 0.5f, 0.2f, 0f, true);

			// The first section: coins, and an enemy when the difficulty asks for one.
			GameObject section0 = Section("Section00", RunnerPlane.Ground);
			Coins(section0, -3f, 0.5f, 7);
			Spawn<GenerateEnemy>(section0, "EnemySpawn", 6f, 0f).SetActive(false);
			// The second: a power-up, then an enemy to jump, with coins above it.
			GameObject section1 = Section("Section01", RunnerPlane.Ground);
			Spawn<GeneratePowerUp>(section1, "PowerUpSpawn", -7f, 0.5f).tag = "GenPowerUp";
			Spawn<GenerateEnemy>(section1, "EnemySpawn", 7f, 0f);
			Coins(section1, 5f, 3f, 3);
			// The third, from player level 1: the vehicle, which takes the runner to the sky.
			GameObject section2 = Section("Section02", RunnerPlane.Ground);
			section2.GetComponent<DataSection>().playerLevel = 1;
			Coins(section2, -6f, 0.5f, 4);
			Make.Box(Spawn<ItemCollect>(section2, "ItemVehicle", 2f, 0.5f), 1f, 1f, 0f, true);

			GameObject theme = new GameObject("ThemeCity00");
			GenerateRandomObjects scenery = Make.Child<GenerateRandomObjects>(theme, "Buildings");
			GenerateRandomObjects.RandomSprite building = new GenerateRandomObjects.RandomSprite();
			building.sprite = new GameObject("Building");
			building.sprite.AddComponent<Renderer>();
			building.frequency = 1;
			scenery.sprites = new GenerateRandomObjects.RandomSprite[] { building };
			// An empty array rather than null: there are no spacing entries.
			scenery.spaces = new GenerateRandomObjects.Spacing[0];
			// Equal bounds put every building at y 3, scaled between 1 and 2.
			scenery.yPos = new MinMaxF(3f, 3f);
			scenery.scaling = new MinMaxF(1f, 2f);

			// Every runner the game names: three on the ground, three in the sky.
			GameObject[] runners = { GroundRunner("RunnerRedStar"), GroundRunner("RunnerBlueSpade"), GroundRunner("RunnerPinkHeart"),
				SkyRunner("RunnerJet", laser), SkyRunner("RunnerLion", laser), SkyRunner("RunnerEagle", laser) };
			EngineHost.EndPrefab();

			// The run data refers to these by name: City uses theme "ThemeCity00" and
			// obstacleNames "Section00 Section01", so a rename must change both places.
			EngineHost.RegisterPrefab("Run/Themes/ThemeCity00", theme);
			EngineHost.RegisterPrefab("Run/Sections/Section00", section0);
			EngineHost.RegisterPrefab("Run/Sections/Section01", section1);
			EngineHost.RegisterPrefab("Run/Sections/Section02", section2);
			foreach (GameObject runner in runners)
			{
				EngineHost.RegisterPrefab("Run/Runners/" + runner.name, runner);
			}

			GameObject data = Make.Child(game.gameObject, "_DataRunMode");
			game.dataPowerUp = data.AddComponent<DataPowerUp>();
			InfoPowerUp infoMagnet = new InfoPowerUp();
			infoMagnet.obj = magnet;
			game.dataPowerUp.infos = new InfoPowerUp[] { infoMagnet };
			game.dataEnemy = data.AddComponent<DataEnemy>();
			// The air enemy pays 50 coins and the ground one 25; only the ground type is marked as
			// jumpable.
			game.dataEnemy.infos = new InfoEnemy[] { EnemyInfo(enemy, InfoEnemy.Type.Ground, 25), EnemyInfo(enemyAir, InfoEnemy.Type.Air, 50) };
			game.dataRunMode = data.AddComponent<DataRunMode>();
			// Two entries, the same count as cities.
			game.dataRunMode.infos = new InfoRunMode[] { new InfoRunMode(), new InfoRunMode() };

			EngineHost.RegisterScene("Run_release", BuildScene);
		}

		// The scene's "Root" object, whose children PreRunLoader moves under GameMgr.
		private static void BuildScene()
		{
			GameObject root = new GameObject("Run_release");
			root.tag = "Root";
			GameObject mode = Make.Child(root, "RunMode");
			Camera cam = Make.Child<Camera>(mode, "Main Camera");
			cam.gameObject.tag = "MainCamera";
			cam.gameObject.AddComponent<CameraTracking>();
			// It starts at height 3, the same height as the ground group's camera spot.
			cam.transform.position = new Vector3(4f, 3f, -10f);
			// Camera spots sit 3 above each plane: y 3 for ground and 13 for sky. A sky runner
			// starts at y 11, one above its plane at 10.
			Group(mode, "GroupGround", RunnerPlane.Ground, 0f, -4f);
			Group(mode, "GroupSky", RunnerPlane.Sky, 10f, 10f);

			// Sky sections live in the scene: coins to fly through and an enemy to shoot.
			GameObject sky = Section("SectionSky00", RunnerPlane.Sky);
			sky.transform.parent = mode.transform;
			sky.SetActive(false);
			Coins(sky, -4f, 1.5f, 5);
			// The vehicle's mystery box: taken, the run has got a box.
			Make.Box(Spawn<ItemCollect>(sky, "ItemVMMysteryBox", -6f, 1.5f), 1f, 1f, 0f, true);
			// Spawn returns the GameObject, so the component is fetched here; this spawner makes
			// air enemies only.
			GenerateEnemy air = Spawn<GenerateEnemy>(sky, "EnemySpawn", 6f, 1f).GetComponent<GenerateEnemy>();
			air.spawnAir = true;
			air.spawnLand = false;

			GameObject runs = Make.Child(mode, "_DataRuns");
			for (int i = 0; i < cities.Length; i++)
			{
				City(runs, "_DataCity0" + i, cities[i]);
			}
			TutorialScene.BuildRun(mode);
		}

		// A plane: the camera spot of its runner and its section generator.
		private static void Group(GameObject mode, string name, RunnerPlane plane, float y, float startSpace)
		{
			GameObject group = Make.Child(mode, name);
			Make.Child(group, "Camera").transform.position = new Vector3(0f, y + 3f, -10f);
			GenerateSectionNew gen = Make.Child<GenerateSectionNew>(group, "Generator");
			gen.transform.position = new Vector3(0f, y, 0f);
			gen.runnerPlane = plane;
			gen.startSpace = startSpace;
			gen.lookAhead = 20f;
		}

		// A run level: the ground intro (played once), then endless ground and sky sections.
		private static void City(GameObject runs, string name, string locName)
		{
			DataProcHolder city = Make.Child<DataProcHolder>(runs, name);
			city.theme = "ThemeCity00";
			city.locName = locName;
			city.repeatFirst = false;
			InfoProcPart intro = new InfoProcPart();
			// With zero space and random off, the two intro sections follow each other directly,
			// in the order listed.
			intro.space = new MinMaxF(0f, 0f);
			intro.random = false;
			intro.obstacleNames = "Section00 Section01";
			city.dataSet = new GameObject[] {
				Sections(city.gameObject, "GroundIntro", RunnerPlane.Ground, 150, intro),
				Sections(city.gameObject, "GroundMain", RunnerPlane.Ground, 40, AutoPart(0f, 0f)),
				Sections(city.gameObject, "Sky", RunnerPlane.Sky, 40, AutoPart(4f, 8f)) };
		}

		private static GameObject Sections(GameObject city, string name, RunnerPlane plane, int minPowerUpSpace, InfoProcPart part)
		{
			DataProcSections sections = Make.Child<DataProcSections>(city, name);
			sections.plane = plane;
			sections.minPowerUpSpace = minPowerUpSpace;
			sections.parts = new InfoProcPart[] { part };
			return sections.gameObject;
		}

		private static InfoProcPart AutoPart(float spaceMin, float spaceMax)
		{
			InfoProcPart part = new InfoProcPart();
			part.auto = true;
			part.obstacleNames = "";
			// A length of 1,000,000 lets the part run on for the rest of the level.
			part.length = 1000000;
			part.space = new MinMaxF(spaceMin, spaceMax);
			return part;
		}

		// 20 wide, its middle at its position; a ground section stands on a "Ground" box.
		private static GameObject Section(string name, RunnerPlane plane)
		{
			GameObject go = new GameObject(name);
			go.tag = "Section";
			go.AddComponent<DataSection>().plane = plane;
			// The section's trigger box is 20 by 10, with its centre 4 up.
			Make.Box(go, 20f, 10f, 4f, true);
			if (plane == RunnerPlane.Ground)
			{
				GameObject ground = Make.Child(go, "Ground");
				ground.tag = "Ground";
				// The 1-high ground is centred 0.5 below the section, so its top is at the
				// section's y, where runner feet stand.
				Make.Box(ground, 20f, 1f, -0.5f, false);
			}
			return go;
		}

		private static void Coins(GameObject section, float x, float y, int count)
		{
			GameObject group = Make.Child<CoinGroup>(section, "CoinGroup").gameObject;
			for (int i = 0; i < count; i++)
			{
				GameObject coin = Make.Child<CoinCollect>(group, "Coin" + i).gameObject;
				// Coins are 2 apart, starting at x: seven coins from x -3 reach x 9.
				coin.transform.localPosition = new Vector3(x + 2f * i, y, 0f);
				Make.Box(coin, 0.5f, 0.5f, 0f, true);
			}
		}

		private static GameObject Spawn<T>(GameObject section, string name, float x, float y) where T : Component
		{
			GameObject go = Make.Child<T>(section, name).gameObject;
			go.transform.localPosition = new Vector3(x, y, 0f);
			return go;
		}

		// Collected, it plays "Get", then "Collect", which removes it.
		private static GameObject PowerUp(string name)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<PowerUpCollect>();
			Make.Box(go, 0.8f, 0.8f, 0f, true);
			go.AddComponent<Animator>().exits = new Animator.StateExit[] { Make.Exit("Get", "Collect", 0.3f) };
			return go;
		}

		// Shot (its collider's material is "Enemy") or, on the ground, jumped through its JumpTrigger.
		private static GameObject EnemyPrefab(string name, float speed)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<Enemy>();
			go.AddComponent<EnemyMovement>().speed = speed;
			PhysicsMaterial2D material = new PhysicsMaterial2D();
			material.name = "Enemy";
			Make.Box(go, 1f, 1f, 0.5f, false).sharedMaterial = material;
			GameObject sprite = Make.Child<Animator>(go, "Sprite").gameObject;
			sprite.GetComponent<Animator>().exits = new Animator.StateExit[] { Make.Exit("Death", "Dead", 0.5f) };
			sprite.AddComponent<Renderer>();
			// Centred 1.75 up and 1.5 high, the trigger spans 1 to 2.5, just above the enemy's
			// 1-high body.
			Make.Box(Make.Child(go, "JumpTrigger"), 1.2f, 1.5f, 1.75f, true);
			return go;
		}

		private static InfoEnemy EnemyInfo(GameObject obj, InfoEnemy.Type type, int coins)
		{
			InfoEnemy info = new InfoEnemy();
			info.obj = obj;
			info.type = type;
			info.canJumpOver = type == InfoEnemy.Type.Ground;
			info.prize.type = PrizeType.Coins;
			info.prize.amount = coins;
			return info;
		}

		// Feet at its position; a "PlayerSprite" child carries its animations.
		private static T Runner<T>(string name, float y) where T : RunnerGround
		{
			GameObject go = new GameObject(name);
			go.tag = "Player";
			go.transform.position = new Vector3(0f, y, 0f);
			T runner = go.AddComponent<T>();
			go.AddComponent<Rigidbody2D>();
			Make.Box(go, 0.8f, 1f, 0.5f, false);
			GameObject sprite = Make.Child<Animator>(go, "PlayerSprite").gameObject;
			sprite.AddComponent<AnimatorHelper>();
			return runner;
		}

		// A ground runner with the magnet's reach.
		private static GameObject GroundRunner(string name)
		{
			// Ground runners start at y 0 and sky runners at 11.
			GameObject ground = Runner<RunnerGround>(name, 0f).gameObject;
			PowerUpController magnetOn = Make.Child<PowerUpController>(ground, "Magnet");
			magnetOn.gameObject.tag = "Player";
			// The 10 by 8 reach starts disabled and carries the "Player" tag, like the runner.
			Make.Box(magnetOn.gameObject, 10f, 8f, 0.5f, true).enabled = false;
			return ground;
		}

		// A sky runner with its gun.
		private static GameObject SkyRunner(string name, GameObject laser)
		{
			RunnerVehicle vehicle = Runner<RunnerVehicle>(name, 11f);
			vehicle.rigidbody2D.gravityScale = 0.3f;
			vehicle.jumpSpeed = 4f;
			ProjectileGenerator gun = Make.Child<ProjectileGenerator>(vehicle.gameObject, "Gun");
			// The gun sits 0.6 ahead of the runner's feet and 1 up from them.
			gun.transform.localPosition = new Vector3(0.6f, 1f, 0f);
			gun.source = laser;
			gun.initCount = 5;
			gun.manualFire = true;
			return vehicle.gameObject;
		}

		private static void PrefsLabel(GameObject parent, string name, string prefName, string postfix)
		{
			PrefsIntLabel label = Make.Label(parent, name, "").gameObject.AddComponent<PrefsIntLabel>();
			label.prefName = prefName;
			label.postfix = postfix;
		}
	}
}
