// The scene parts of the fight mode: the Robot_release scene, its data and its screens.
using System.Runtime.CompilerServices;
using UnityEngine;

namespace LORVINEX.Host
{
	/// <summary>
	/// World.Build calls BuildScreens while it fills "UI Root", before GameMgr exists, and calls
	/// Register only after GameMgr has been activated.
	/// </summary>
	public static class RobotScene
	{
		// The fight nodes Register builds, _DataFight00 onwards.
		private const int FightCount = 3;

		public static void BuildScreens(GameObject uiRoot)
		{
			BuildHUD(uiRoot);
			BuildLoadout(uiRoot);
			BuildKaijuSelect(uiRoot);
			BuildComics(uiRoot);
			BuildTitleCard(uiRoot);
			BuildSummary(uiRoot);
			// Each fight node's button on the world map, and the coins that open a fight above the
			// player's level from it.
			UIWorldMap map = uiRoot.transform.Find("UIWorldMap").GetComponent<UIWorldMap>();
			// The map is the UIWorldMap panel that World.Build's BuildBootScreens adds before this
			// runs; without it, Find returns null and GetComponent throws.
			map.fastUnlockCost = 500;
			// This is the same bound Register uses for the kaiju prefabs, so buttons 0 to 2 pair
			// with _DataFight00 to _DataFight02 and Kaiju00 to Kaiju02.
			for (int i = 0; i < FightCount; i++)
			{
				// For i = 1 this makes "UIWorldMap/Fight1" labelled "Fight 1", whose tap sends
				// OnFight(1) to the map. Commands.FindPath also reaches it as "UI
				// Root/UIWorldMap/Fight 1", because no child has that name and the label text
				// matches.
				Make.Label(Make.Button(map.gameObject, "Fight" + i, map, "OnFight", i).gameObject, "Label", "Fight " + i);
			}
		}

		/// <summary>
		/// The main scene's fight data (the world map reads it before any fight is loaded), the
		/// Robot_release scene and the robot prefabs of ResourcesData.
		/// </summary>
		public static void Register(GameMgr game)
		{
			// The attack cards are built before the fight nodes that name them, such as "Bite" and
			// "Roar".
			BuildAttacks();
			GameObject fights = Make.Child(null, "_DataFight");
			// The parent stays inactive until the three fights below are filled in, so their
			// components wake only after fields such as comicsIntro and rewardCardName are set.
			fights.SetActive(false);
			// Level 0 needs player level 0, has 60 HP and only Bite, and gets no damage range
			// because Fight adds one only when level > 0.
			DataRobotFight tutorial = Fight(fights, 0, 0, 60, "Bite", null);
			tutorial.comicsIntro = 1;
			tutorial.fixedPlayerAttacksName = new string[] { "Punch", "Rocket" };
			DataRobotFight second = Fight(fights, 1, 0, 150, "Bite", "Roar");
			second.rewardCardName = "Laser";
			// Needs player level 3 and has 200 HP; its Stomp gets damage 8 + 2 * 2 = 12.
			DataRobotFight third = Fight(fights, 2, 3, 200, "Stomp", "Roar");
			// Their comics after a win and after a loss.
			second.comicsWin = third.comicsWin = 2;
			second.comicsLose = third.comicsLose = 3;
			fights.SetActive(true);

			TutorialScene.BuildRobot(game);

			// The scene's objects are not made here: BuildScene is stored under the name
			// "Robot_release".
			EngineHost.RegisterScene("Robot_release", BuildScene);
			// The theme, the player and the kaijus are made between BeginPrefab and EndPrefab, and
			// each is then registered under a "Robot/..." path.
			EngineHost.BeginPrefab();
			GameObject theme = new GameObject("ThemeCity");
			GameObject player = Fighter("Player");
			player.AddComponent<RobotPlayer>();
			GameObject[] kaijus = new GameObject[FightCount];
			for (int i = 0; i < FightCount; i++)
			{
				// This gives Kaiju00 to Kaiju02, the same names Fight puts in kaijuName. The "0" +
				// i scheme holds only while FightCount is at most 10, since i = 10 would give
				// "Kaiju010".
				kaijus[i] = Fighter("Kaiju0" + i);
				kaijus[i].AddComponent<RobotKaiju>();
			}
			EngineHost.EndPrefab();
			EngineHost.RegisterPrefab("Robot/Themes/ThemeCity", theme);
			EngineHost.RegisterPrefab("Robot/Chars/Player", player);
			foreach (GameObject kaiju in kaijus)
			{
				EngineHost.RegisterPrefab("Robot/Chars/" + kaiju.name, kaiju);
			}
		}

		// The scene's "Root" object, whose children PreRobotLoader moves under GameMgr.
		private static void BuildScene()
		{
			GameObject root = new GameObject("Robot_release");
			root.tag = "Root";
			GameObject mode = Make.Child(root, "RobotMode");
			Camera cam = Make.Child<Camera>(mode, "Main Camera");
			// The "MainCamera" tag is what makes Unity's Camera.main return this camera.
			cam.gameObject.tag = "MainCamera";
			Make.Child(mode, "SwipeOverlay").SetActive(false);
		}

		// _DataRobot: every attack card and effect over time. Built inactive so that each
		// DataRobotAttack wakes with its info and steps in place.
		private static void BuildAttacks()
		{
			GameObject go = Make.Child(null, "_DataRobot");
			go.SetActive(false);
			go.AddComponent<DataRobotMode>();
			// Punch is red with a 2-second cooldown and one step of 20 damage.
			Step(Attack(go, "Punch", "P", RobotAttackColor.Red, 2f), RobotAnimType.Punch, 20, "");
			DataRobotAttack rocket = Attack(go, "Rocket", "R", RobotAttackColor.Pink, 4f);
			// Rocket is pink and interrupts, and its two steps deal 15 each.
			rocket.info.interrupt = true;
			Step(rocket, RobotAnimType.Rocket, 15, "");
			Step(rocket, RobotAnimType.Rocket, 15, "");
			// Laser is the card that the second fight gives as its reward.
			Step(Attack(go, "Laser", "L", RobotAttackColor.Red, 5f), RobotAnimType.Sword, 40, "");
			Step(Attack(go, "Bite", "B", RobotAttackColor.Yellow, 3f), RobotAnimType.Punch, 10, "");
			Step(Attack(go, "Stomp", "S", RobotAttackColor.Yellow, 4f), RobotAnimType.Punch, 15, "");
			// Roar targets its user, and its two zero-damage steps name the effects that are built
			// just below.
			DataRobotAttack roar = Attack(go, "Roar", "O", RobotAttackColor.Green, 8f);
			roar.info.targetSelf = true;
			Step(roar, RobotAnimType.Shield, 0, "EffectRage");
			Step(roar, RobotAnimType.Shield, 0, "EffectArmor");
			// These names must match the effectName strings in Roar's steps.
			Effect(go, "EffectRage", 5f, 1f);
			Effect(go, "EffectArmor", 0f, 0.5f);
			go.SetActive(true);
		}

		private static DataRobotAttack Attack(GameObject parent, string name, string code, RobotAttackColor color, float cooldown)
		{
			DataRobotAttack data = Make.Child<DataRobotAttack>(parent, name);
			data.info = new InfoRobotAttack();
			data.info.name = name;
			// For "Punch" this gives the key "UIRobot/Attack_Punch".
			data.info.nameLocalized = "UIRobot/Attack_" + name;
			data.info.code = code;
			data.info.color = color;
			data.info.cooldown = cooldown;
			return data;
		}

		private static void Step(DataRobotAttack attack, RobotAnimType anim, int damage, string effectName)
		{
			// The name is computed before the child is added, so Rocket's steps become Step0 and
			// Step1 in call order.
			AttackStep step = Make.Child<AttackStep>(attack.gameObject, "Step" + attack.transform.childCount);
			step.anim = anim;
			step.damage = damage;
			step.effectName = effectName;
		}

		private static void Effect(GameObject parent, string name, float addDamage, float multDamage)
		{
			// Its class has no parameterless constructor: made as Unity's deserializer makes it.
			InfoEffectOverTime info = (InfoEffectOverTime)RuntimeHelpers.GetUninitializedObject(typeof(InfoEffectOverTime));
			// No constructor ran, so Reset supplies the defaults before the fields below are set.
			info.Reset();
			info.name = name;
			// "EffectRage" becomes "Rage" and "EffectArmor" becomes "Armor".
			info.gameObjectName = name.Replace("Effect", "");
			info.duration = 6f;
			info.addDamage = addDamage;
			info.multDamage = multDamage;
			Make.Child<DataEffectOverTime>(parent, name).info = info;
		}

		// _DataFightNN: one fight against its own kaiju, Kaiju0N, and the kaiju's attacks
		// (DataKaijuAttack children).
		private static DataRobotFight Fight(GameObject parent, int level, int playerLevel, int hp, string attack1, string attack2)
		{
			// Level 0 gives "_DataFight00".
			DataRobotFight fight = Make.Child<DataRobotFight>(parent, "_DataFight0" + level);
			fight.kaijuName = "Kaiju0" + level;
			fight.theme = "ThemeCity";
			fight.playerLevel = playerLevel;
			fight.info.baseHP = hp;
			fight.info.nameLocalized = "Kaiju/Name0" + level;
			fight.info.descLocalized = "Kaiju/Desc0" + level;
			// The attack objects are named after the attacks, and only the first one may get a
			// damage range.
			DataKaijuAttack first = Make.Child<DataKaijuAttack>(fight.gameObject, attack1);
			first.info.attackName = attack1;
			if (attack2 != null)
			{
				Make.Child<DataKaijuAttack>(fight.gameObject, attack2).info.attackName = attack2;
			}
			if (level > 0)
			{
				InfoDamageRange range = new InfoDamageRange();
				// Level 1 gives damage 10 and level 2 gives 12, each with the range 0.8 to 1.2.
				range.damage = 8 + 2 * level;
				range.min = 0.8f;
				range.max = 1.2f;
				first.info.mult = new InfoDamageRange[] { range };
			}
			return fight;
		}

		// A fighter prefab: hit points, the animator with its controller's self-ending states,
		// the "Parts" and "Explosion" children and the spots attacks land on.
		private static GameObject Fighter(string name)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<Hitpoints>();
			Animator animator = go.AddComponent<Animator>();
			// Hurt returns to Idle after 0.5 s, Death moves to Dead after 1 s, and Win returns to
			// Idle after 1.5 s.
			animator.exits = new Animator.StateExit[] { Make.Exit("Hurt", "Idle", 0.5f), Make.Exit("Death", "Dead", 1f), Make.Exit("Win", "Idle", 1.5f) };
			go.AddComponent<AnimatorHelper>();
			Make.Child(go, "Parts");
			Make.Child(go, "Explosion").SetActive(false);
			GameObject targets = Make.Child<TargetCircleSet>(go, "Targets").gameObject;
			for (int i = 1; i <= 3; i++)
			{
				Make.Child(targets, "Target" + i);
			}
			return go;
		}

		// The fight's HUD: names, attack banners, floating texts, pause, and one cooldown button
		// per loadout slot.
		private static void BuildHUD(GameObject uiRoot)
		{
			UIHUDRobot hud = Make.Panel<UIHUDRobot>(uiRoot, "UIHUDRobot");
			GameObject go = hud.gameObject;
			hud.goNamePlayer = Make.Label(go, "NamePlayer", "").gameObject;
			hud.goNameKaiju = Make.Label(go, "NameKaiju", "").gameObject;
			hud.goMovePlayer = Make.Label(go, "MovePlayer", "").gameObject;
			hud.goMoveKaiju = Make.Label(go, "MoveKaiju", "").gameObject;
			Make.Child<HUDText>(go, "FloatingTextPlayer");
			Make.Child<HUDText>(go, "FloatingTextKaiju");
			hud.btnPause = Make.Button(go, "Pause", hud, "OnPause");
			for (int i = 1; i <= 3; i++)
			{
				// This makes Attack1 to Attack3, which send OnPlayer1Attack to OnPlayer3Attack;
				// cp.id uses the same number. Attack1 is the only widget that the robot tutorial's
				// first step leaves usable.
				UIButton button = Make.Button(go, "Attack" + i, hud, "OnPlayer" + i + "Attack");
				CooldownProgress cp = button.gameObject.AddComponent<CooldownProgress>();
				cp.id = i;
				cp.fillSprite = Make.Child<UISprite>(button.gameObject, "Fill").gameObject;
				cp.waitObject = Make.Child(button.gameObject, "Wait");
				cp.uiIcon = Make.Child<UISprite>(button.gameObject, "Icon");
			}
		}

		// The loadout: the list of owned cards (from a card prefab), the selected card, one slot
		// per colour the player's first cards have, and Equip, Play and Cancel.
		private static void BuildLoadout(GameObject uiRoot)
		{
			UIRobotLoadout loadout = Make.Panel<UIRobotLoadout>(uiRoot, "UIRobotLoadout");
			GameObject go = loadout.gameObject;
			loadout.cardGrid = Make.Child<UIGrid>(go, "Cards").gameObject;
			EngineHost.BeginPrefab();
			// The card prefab has a null parent and is made inside BeginPrefab and EndPrefab, so
			// it is not placed under the loadout panel.
			loadout.cardSlotPrefab = Make.Child<AttackDragDropItem>(null, "Card").gameObject;
			loadout.cardSlotPrefab.AddComponent<UIButton>();
			Make.Child<UISprite>(loadout.cardSlotPrefab, "CardSlotIcon");
			GameObject colors = Make.Child(loadout.cardSlotPrefab, "CardSlotColor");
			// One sprite is made per colour from Red up to, but not including, RobotAttackColorC,
			// each named by ToString, such as "Red".
			for (RobotAttackColor c = RobotAttackColor.Red; c < RobotAttackColor.RobotAttackColorC; c++)
			{
				Make.Child<UISprite>(colors, c.ToString());
			}
			EngineHost.EndPrefab();
			loadout.cardDisplay.labelName = Make.Label(go, "CardName", "");
			loadout.cardDisplay.spriteIcon = Make.Child<UISprite>(go, "CardIcon");
			loadout.cardDisplay.labelCooldown = Make.Label(go, "CardCooldown", "");
			loadout.cardDisplay.labelDamage = Make.Label(go, "CardDamage", "");
			loadout.cardDisplay.labelHeal = Make.Label(go, "CardHeal", "");
			loadout.cardDisplay.labelInterrupt = Make.Label(go, "CardInterrupt", "");
			loadout.chibiKaiju = Make.Child<UISprite>(go, "ChibiKaiju");
			// Red and Pink match Punch and Rocket, the tutorial's fixed attacks.
			// AttackDragDropContainer.OnDrop ignores a card of another colour, so Laser (red)
			// dropped on Slot2 does nothing.
			Slot(go, "Slot1", RobotAttackColor.Red);
			Slot(go, "Slot2", RobotAttackColor.Pink);
			Make.Button(go, "Equip", loadout, "OnEquipBtn");
			loadout.playBtn = Make.Button(go, "Play", loadout, "OnPlayBtn");
			Make.Button(go, "Cancel", loadout, "OnCancel");
		}

		private static void Slot(GameObject parent, string name, RobotAttackColor color)
		{
			AttackDragDropContainer slot = Make.Child<AttackDragDropContainer>(parent, name);
			slot.color = color;
			Make.Child<UISprite>(slot.gameObject, "CardSlotIcon");
		}

		private static void BuildKaijuSelect(GameObject uiRoot)
		{
			UIKaijuSelect select = Make.Panel<UIKaijuSelect>(uiRoot, "UIKaijuSelect");
			GameObject go = select.gameObject;
			select.kaijuName = Make.Label(go, "KaijuName", "");
			select.kaijuSprite = Make.Child<UISprite>(go, "KaijuSprite");
			select.lockedGroup = Make.Child(go, "LockedGroup");
			select.lockedMessageLevel = Make.Label(select.lockedGroup, "LockedMessage", "");
			select.unlockedGroup = Make.Child(go, "UnlockedGroup");
			select.kaijuLevel = Make.Label(select.unlockedGroup, "KaijuLevel", "");
			// A null target leaves onClick empty, so tapping this button calls nothing.
			select.lockedButton = Make.Button(go, "Locked", null, null).gameObject;
			select.fightButton = Make.Button(go, "Fight", select, "OnFightBtn").gameObject;
			select.fastUnlockButton = Make.Button(go, "FastUnlock", select, "OnFastUnlock").gameObject;
			Make.Button(go, "Close", select, "OnCancel");
		}

		// Comics001, the tutorial's intro, Comics002 after a won fight and Comics003 after a lost
		// one: two panels each, then "tap to continue".
		private static void BuildComics(GameObject uiRoot)
		{
			UIComics comics = Make.Panel<UIComics>(uiRoot, "UIComics");
			GameObject go = comics.gameObject;
			for (int i = 1; i <= 3; i++)
			{
				// These are Comics001 to Comics003, the numbers that comicsIntro, comicsWin and
				// comicsLose hold in Register.
				GameObject comic = Make.Child(go, "Comics00" + i);
				Make.Child<UISprite>(comic, "Panel1");
				Make.Child<UISprite>(comic, "Panel2");
			}
			comics.widgetContinue = Make.Label(go, "Continue", "Tap to continue");
		}

		private static void BuildTitleCard(GameObject uiRoot)
		{
			UIRobotTitleCard card = Make.Panel<UIRobotTitleCard>(uiRoot, "UIRobotTitleCard");
			GameObject go = card.gameObject;
			card.kaijuName = Make.Label(go, "KaijuName", "");
			card.kaijuDesc = Make.Label(go, "KaijuDesc", "");
			card.kaijuSprite = Make.Child<UISprite>(go, "KaijuSprite");
			Make.Button(go, "Continue", card, "OnContinue");
		}

		private static void BuildSummary(GameObject uiRoot)
		{
			UIRobotSummary summary = Make.Panel<UIRobotSummary>(uiRoot, "UIRobotSummary");
			GameObject go = summary.gameObject;
			// These texts are fixed here, while the reward card's labels start empty and are
			// filled by UIRobotSummary.
			Make.Label(Make.Child(go, "WinGroup"), "Label", "YOU WIN");
			Make.Label(Make.Child(go, "LoseGroup"), "Label", "YOU LOSE");
			GameObject reward = Make.Child(go, "RewardCard");
			summary.rewardCard.labelName = Make.Label(reward, "Name", "");
			summary.rewardCard.spriteIcon = Make.Child<UISprite>(reward, "Icon");
			summary.rewardCard.labelDamage = Make.Label(reward, "Damage", "");
			Make.Button(go, "Continue", summary, "OnContinue");
		}
	}
}
