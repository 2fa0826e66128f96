/*
 * Plays the robot fight mode through its screens. Covered flows are the first-launch tutorial
 * fight, the loadout's slot rules, the fast unlock's coin check, win and loss accounting, and the
 * expiry of effects on a fighter. A test reaches a fight either through StartGame or through
 * ReturningPlayer and OpenLoadout. Those two seed a player past the tutorial who owns Punch and
 * Rocket, then walk the world map, kaiju select and title card to the loadout. Base-class
 * EquipAndPlay and FightUntilSummary finish the fight, and results are read from UserDataMgr keys,
 * attack ownership in GSRobot's data and screens under UI Root.
 */
using LORVINEX;
using LORVINEX.Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class RobotTest : GameTest
	{
		[Fact]
		public void FirstPlayWinsTheTutorialFight()
		{
			StartGame();
			Assert.Equal("robot", StateName());
			Assert.True(IsShown("UIComics"));
			Seconds(4);
			commands.Run("tap");
			Seconds(1.5f);
			// The fight waits for the title card, whatever the tap on the comic did.
			Assert.False(IsShown("UIHUDRobot"));
			Assert.True(commands.Click("UI Root/UIRobotTitleCard/Continue"));
			Seconds(0.5f);
			Assert.True(IsShown("UIHUDRobot"));

			// On cooldown the button is off and a tap does nothing.
			Assert.False(Button("Attack1").isEnabled);
			commands.Click("UI Root/UIHUDRobot/Attack1");
			Seconds(1);
			// The HP is read a second after the tap, so any damage from the disabled button would
			// show here.
			Assert.Equal(60, KaijuHP().GetHP());
			// Ready, but the tutorial's first step lets only Attack1 be used.
			Seconds(3.5f);
			Assert.True(Button("Attack1").isEnabled);
			Assert.False(Button("Attack2").isEnabled);

			FightUntilSummary(true);
			Assert.True(Commands.FindPath("UI Root/UIRobotSummary/WinGroup") != null);
			// The win records level 0 as finished and one win, marks the tutorial done, and grants
			// the Rocket card.
			Assert.Equal(0, Udm().GetInt("RobotFinishedLevel", -1));
			Assert.Equal(1, Udm().GetInt("RobotPlayerWin", -1));
			Assert.Equal(1, Udm().GetInt("TutorialRobotDone", 0));
			Assert.True(Attack("Rocket").IsOwnedByPlayer());

			Assert.True(commands.Click("UI Root/UIRobotSummary/Continue"));
			Seconds(1);
			Assert.Equal("mainmenu", StateName());
			// The default is 5, so -1 proves the current level was reset when the fight ended.
			Assert.Equal(-1, Udm().GetInt("RobotCurrentLevel", 5));
		}

		[Fact]
		public void LoadoutKeepsPlayDisabledWhileASlotIsEmpty()
		{
			OpenLoadout();
			Assert.False(Button("UIRobotLoadout/Play").isEnabled);
			// One Equip fills a single slot, so Play stays off. The equipped Punch card is then
			// disabled, and Rocket must be picked for the second slot.
			Assert.True(commands.Click("UI Root/UIRobotLoadout/Equip"));
			Seconds(0.1f);
			Assert.False(Button("UIRobotLoadout/Play").isEnabled);
			Assert.False(Button("UIRobotLoadout/Cards/Punch").isEnabled);

			Assert.True(commands.Click("UI Root/UIRobotLoadout/Cards/Rocket"));
			Assert.True(commands.Click("UI Root/UIRobotLoadout/Equip"));
			Seconds(0.1f);
			Assert.True(Button("UIRobotLoadout/Play").isEnabled);
			Assert.True(commands.Click("UI Root/UIRobotLoadout/Play"));
			Seconds(1);
			Assert.True(IsShown("UIHUDRobot"));
			// The fighter enters the fight with both equipped attacks.
			Assert.Equal(2, GameObject.Find("Player").GetComponent<RobotFighter>().GetAttackCount());
		}

		[Fact]
		public void ADraggedCardIsEquippedOnlyOnASlotOfItsColourAndFightsTheNodesOwnKaiju()
		{
			OpenLoadout();
			AttackDragDropContainer red = Commands.FindPath("UI Root/UIRobotLoadout/Slot1").GetComponent<AttackDragDropContainer>();
			AttackDragDropContainer pink = Commands.FindPath("UI Root/UIRobotLoadout/Slot2").GetComponent<AttackDragDropContainer>();
			// Slot1 refuses Rocket, so red.info stays null. Rocket does go on Slot2, and Punch on
			// Slot1.
			Assert.True(commands.Run("drag UI Root/UIRobotLoadout/Cards/Rocket UI Root/UIRobotLoadout/Slot1"));
			Assert.Null(red.info);
			Assert.True(commands.Run("drag UI Root/UIRobotLoadout/Cards/Rocket UI Root/UIRobotLoadout/Slot2"));
			Assert.True(commands.Run("drag UI Root/UIRobotLoadout/Cards/Punch UI Root/UIRobotLoadout/Slot1"));
			Assert.Equal("Rocket", pink.info.name);
			Assert.Equal("Punch", red.info.name);

			Assert.True(commands.Click("UI Root/UIRobotLoadout/Play"));
			Seconds(1);
			Assert.True(IsShown("UIHUDRobot"));
			// Fight 1 spawns Kaiju01, not the tutorial's Kaiju00.
			Assert.NotNull(GameObject.Find("Kaiju01"));
			Assert.Null(GameObject.Find("Kaiju00"));
		}

		[Fact]
		public void FastUnlockWithTooFewCoinsOpensTheCoinStore()
		{
			ReturningPlayer();
			Assert.True(commands.Run("click UI Root/UIWorldMap/Fight2"));
			Seconds(1);
			Assert.True(Commands.FindPath("UI Root/UIKaijuSelect/FastUnlock") != null);
			Assert.Null(Commands.FindPath("UI Root/UIKaijuSelect/Fight"));

			Assert.True(commands.Click("UI Root/UIKaijuSelect/FastUnlock"));
			Seconds(1);
			Assert.True(IsShown("UIStoreCoins"));
			Assert.Equal("mainmenu", StateName());
			// With 0 coins, the tap only opens the coin store: the state stays mainmenu and
			// nothing is charged.
			Assert.Equal(0, Udm().GetInt("TotalCoins", 0));

			// With enough coins the same tap pays and starts that fight.
			Udm().SetInt("TotalCoins", 600);
			Assert.True(commands.Click("UI Root/UIKaijuSelect/FastUnlock"));
			Seconds(2);
			// 600 − 100 = 500 is taken for the unlock, and fight 2 starts.
			Assert.Equal(100, Udm().GetInt("TotalCoins", 0));
			Assert.Equal("robot", StateName());
			Assert.Equal(2, Udm().GetInt("RobotCurrentLevel", -1));
		}

		[Fact]
		public void AFightLostAfterARetryCountsTheLossOnceAndGivesNoCard()
		{
			OpenLoadout();
			EquipAndPlay();
			// Retried from the pause, the fight starts again from its title card and loadout.
			Seconds(1);
			Assert.True(commands.Click("UI Root/UIHUDRobot/Pause"));
			Assert.True(commands.Click("UI Root/UIPause/Retry"));
			Seconds(3);
			Assert.True(commands.Click("UI Root/UIRobotTitleCard/Continue"));
			Seconds(1);
			EquipAndPlay();

			// A loss in fight 1 ends on "Comics003".
			Assert.Equal("Comics003", FightUntilSummary(false));
			Assert.True(Commands.FindPath("UI Root/UIRobotSummary/LoseGroup") != null);
			Assert.Null(Commands.FindPath("UI Root/UIRobotSummary/RewardCard"));
			// Even though the fight was retried once, only a single loss and a streak of 1 are
			// recorded. No card is given and the finished level does not move.
			Assert.Equal(0, Udm().GetInt("RobotPlayerWin", -1));
			Assert.Equal(1, Udm().GetInt("RobotPlayerLosingStreak", 0));
			Assert.Equal(1, Udm().GetInt("RobotPlayerLoss", 0));
			Assert.Equal(0, Udm().GetInt("RobotFinishedLevel", -1));
			Assert.False(Attack("Laser").IsOwnedByPlayer());

			// Leaving waits a moment for the fighters' animations.
			Assert.True(commands.Click("UI Root/UIRobotSummary/Continue"));
			// Right after Continue the state is still robot, and it turns mainmenu a second later.
			Assert.Equal("robot", StateName());
			Seconds(1);
			Assert.Equal("mainmenu", StateName());
		}

		/// <summary>
		/// A level-1 player with the coins goal done wins fight 1: level-up with its coins, the
		/// daily reward, then the world map at level 2.
		/// </summary>
		[Fact]
		public void AFightWonThatCompletesTheLevelShowsLevelUpThenDailyReward()
		{
			OpenLoadout();
			Udm().SetInt("PlayerLevel", 1);
			// 300 coins meet level 1's coin goal, so winning the fight completes the level.
			Udm().AddCoins(300);
			EquipAndPlay();
			FightUntilSummary(true);
			Assert.True(commands.Click("UI Root/UIRobotSummary/Continue"));
			Seconds(1);

			Assert.True(IsShown("UILevelUp"));
			Assert.False(IsShown("UIRobotSummary"));
			Assert.Equal("robot", StateName());
			Assert.StartsWith("Level up!", Commands.FindPath("UI Root/UILevelUp/GroupKey/Title").GetComponent<UILabel>().text);
			Assert.Equal("400(c)", Commands.FindPath("UI Root/UILevelUp/GroupKey/CoinsAmount").GetComponent<UILabel>().text);
			commands.Run("tap");
			Seconds(1);
			Assert.True(IsShown("UIDailyReward"));
			Assert.False(IsShown("UILevelUp"));
			commands.Run("tap");
			Seconds(1);
			Assert.Equal("mainmenu", StateName());
			Assert.False(IsShown("UIDailyReward"));
			// The world map now shows level 2, and the daily reward has been used up.
			Assert.Equal("Level 2", Commands.FindPath("UI Root/UIWorldMap/Level").GetComponent<UILabel>().text);
			Assert.False(GameMgr.Instance.GetDailyReward().Exists());
		}

		[Fact]
		public void EffectsEndingOnTheSameFrameAreAllRemovedThatFrame()
		{
			StartGame();
			Seconds(4);
			commands.Run("tap");
			Seconds(1.5f);
			commands.Click("UI Root/UIRobotTitleCard/Continue");
			Seconds(0.5f);

			GameObject kaiju = GameObject.Find("Kaiju00");
			RobotFighter fighter = kaiju.GetComponent<RobotFighter>();
			foreach (string effect in new string[] { "EffectRage", "EffectArmor" })
			{
				System.Collections.Hashtable data = new System.Collections.Hashtable();
				data.Add("target", kaiju);
				data.Add("effectname", effect);
				// Each effect is added through a notification naming the target object and the
				// effect.
				GameMgr.Instance.GetNotifyMgr().PostNotify(NotifyType.AddEffectOverTime, this, data);
			}
			// Both effects are active together, adding 5 damage in total.
			Assert.Equal(5f, fighter.GetAddDamage());
			// Frames are stepped one at a time, at most 600, until the added damage drops to 0.
			for (int i = 0; i < 600 && fighter.GetAddDamage() > 0f; i++)
			{
				Commands.Frames(1);
			}
			Assert.Equal(0f, fighter.GetAddDamage());
			// Both the added and the multiplied damage are back to neutral, so neither effect was
			// left behind when they ended together.
			Assert.Equal(1f, fighter.GetMultDamage());
		}

		private static UserDataMgr Udm()
		{
			return GameMgr.GetUDM();
		}

		private static UIButton Button(string path)
		{
			// A bare name is taken as a HUD button: "Attack1" becomes "UI
			// Root/UIHUDRobot/Attack1". A path with a slash, such as "UIRobotLoadout/Play", is
			// used as given under UI Root.
			if (path.IndexOf('/') < 0)
			{
				path = "UIHUDRobot/" + path;
			}
			return Commands.FindPath("UI Root/" + path).GetComponent<UIButton>();
		}

		private static Hitpoints KaijuHP()
		{
			// This only works while an object named Kaiju00 exists, as in the tutorial fight;
			// fight 1 spawns Kaiju01.
			return GameObject.Find("Kaiju00").GetComponent<Hitpoints>();
		}

		private static InfoRobotAttack Attack(string name)
		{
			return GSRobot.GetDataRobotMode().GetAttack(name);
		}

		// A player who has won the tutorial (and so owns its two cards), on the world map.
		private void ReturningPlayer()
		{
			Boot();
			Udm().SetInt("RobotFinishedLevel", 0);
			Attack("Punch").SetOwnedByPlayer(true);
			Attack("Rocket").SetOwnedByPlayer(true);
			Assert.True(commands.Click("UI Root/UIMainMenu/StartGroup/Start"));
			Seconds(1);
			// The world map is shown under the mainmenu state, so Start leaves the state
			// unchanged.
			Assert.Equal("mainmenu", StateName());
		}

		// Fight 1 picked on the world map, up to its loadout.
		private void OpenLoadout()
		{
			ReturningPlayer();
			commands.Run("click UI Root/UIWorldMap/Fight1");
			Seconds(1);
			Assert.True(commands.Click("UI Root/UIKaijuSelect/Fight"));
			Seconds(3);
			Assert.True(commands.Click("UI Root/UIRobotTitleCard/Continue"));
			// After the title card's Continue, the loadout must be on screen for the tests that
			// fill it.
			Seconds(1);
			Assert.True(IsShown("UIRobotLoadout"));
		}
	}
}
