/*
 * Checks the reward screens and the coin economy. Each test boots through base-class helpers,
 * seeds UserDataMgr keys directly to skip to the state under test, and drives UI Root paths with
 * commands. Results are read back from labels, button states and stored totals. Covered flows are
 * the order of screens after a run, the coin store's conversion of gems to coins, the character
 * store tabs, the rating prompt, level goals with their level-up coins, and the daily reward
 * streak. Expected amounts follow from seeded numbers, such as 7 gems minus a 5-gem price leaving
 * 2.
 */
using System;
using System.Collections;
using LORVINEX;
using LORVINEX.Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class RewardTest : GameTest
	{
		private static UserDataMgr Udm()
		{
			return GameMgr.GetUDM();
		}

		private static string Text(string path)
		{
			// The path must exist under UI Root and carry a UILabel; a missing object makes the
			// call throw rather than return null.
			return Commands.FindPath("UI Root/" + path).GetComponent<UILabel>().text;
		}

		private static bool IsEnabled(string path)
		{
			return Commands.FindPath("UI Root/" + path).GetComponent<UIButton>().isEnabled;
		}

		/// <summary>
		/// Boots to the main menu and shows a screen as the code that opens it does.
		/// </summary>
		private void BootAndShow(string screen, Hashtable param)
		{
			// Ten seconds reach the main menu. The screen is then shown with the same parameter
			// table its opener would pass, and WaitCalls lets any platform calls it starts finish.
			Seconds(10);
			GameMgr.Instance.GetUIMgr().ShowUI(screen, param);
			WaitCalls();
		}

		/// <summary>
		/// A run that took the vehicle's mystery box and completed level 0's goals (one run and 95
		/// coins were counted before): box, level-up, daily reward and summary, one after another.
		/// </summary>
		[Fact]
		public void EndOfRunShowsBoxThenLevelUpThenDailyRewardThenSummary()
		{
			Boot();
			Subscribe();
			Udm().SetInt("RobotFinishedLevel", 0);
			Udm().SetInt("TutorialRunDone", 1);
			// These keys hold level 0's goal counters. Seeding them just short of complete lets
			// one run finish the level.
			Udm().SetInt("_Goal00Runs.Track.RunPlayCountUpdate", 1);
			Udm().SetInt("_Goal00Coins.Track.CoinEarned", 95);
			Assert.True(commands.Click("UI Root/UIMainMenu/StartGroup/Start"));
			Seconds(1);
			commands.Run("click UI Root/UIWorldMap/Run1");
			Seconds(2);
			Assert.True(commands.Click("UI Root/UIRunLoadout/Play"));
			Seconds(0.5f);
			commands.Run("key V");
			// The wait is capped at 1200 frames, so a run that never ends falls through to the
			// assertions instead of hanging.
			for (int i = 0; i < 40 * 30 && !IsShown("UIRevive"); i++)
			{
				Commands.Frames(1);
			}
			Seconds(0.5f);
			Assert.True(Udm().GetBool("RunGotMysteryBox", false));
			Assert.True(commands.Click("UI Root/UIRevive/Skip"));
			Seconds(1);
			Assert.True(IsShown("UIMysteryBox"));
			Assert.False(IsShown("UIRevive"));

			Assert.True(commands.Click("UI Root/UIMysteryBox/Closed/Box"));
			Seconds(1.5f);
			// One and a half seconds after opening, a tap closes the box.
			// MysteryBoxPaysItsPrizeThenShowsTheDailyReward shows a tap within the first second
			// does not.
			commands.Run("tap");
			Seconds(1);
			Assert.True(IsShown("UILevelUp"));
			Assert.False(IsShown("UIMysteryBox"));
			// Closing the box leads to the level-up, which raises level 0 to 1.
			Assert.Equal(1, Udm().GetInt("PlayerLevel", 0));

			commands.Run("tap");
			Seconds(1);
			Assert.True(IsShown("UIDailyReward"));
			Assert.False(IsShown("UILevelUp"));
			commands.Run("tap");
			Seconds(1);
			Assert.True(IsShown("UIRunSummary"));
			Assert.False(IsShown("UIDailyReward"));
			Assert.False(IsShown("UIRevive"));
			// Dismissing the daily reward consumes today's reward.
			Assert.False(GameMgr.Instance.GetDailyReward().Exists());

			Assert.True(commands.Click("UI Root/UIRunSummary/RunSummaryWindow/Continue"));
			Seconds(1);
			Assert.Equal("mainmenu", StateName());
		}

		[Fact]
		public void CoinStoreConvertsGemsAndRefusesWhenShort()
		{
			Seconds(10);
			// With 7 gems, the small conversion (5 gems) is affordable and the big one is not.
			Udm().BoughtGems(7);
			Commands.FindPath("UI Root/UIMainMenu").SendMessage("OnCoinsStore");
			Seconds(1);
			Assert.True(IsShown("UIStoreCoins"));
			Assert.Equal("5(g)", Text("UIStoreCoins/convert_coins_small/Price"));
			Assert.True(IsEnabled("UIStoreCoins/convert_coins_small/Buy"));
			Assert.False(IsEnabled("UIStoreCoins/convert_coins_big/Buy"));

			Assert.True(commands.Click("UI Root/UIStoreCoins/convert_coins_small/Buy"));
			Seconds(1);
			// The purchase leaves 7 − 5 = 2 gems and 1000 coins. With 2 gems, the small Buy is
			// then disabled.
			Assert.Equal(2, Udm().GetInt("TotalGems", 0));
			Assert.Equal(1000, Udm().GetInt("TotalCoins", 0));
			Assert.Equal("1000(c)", Text("UIStoreCoins/Coins"));
			Assert.False(IsEnabled("UIStoreCoins/convert_coins_small/Buy"));

			// A disabled button does nothing, and a purchase asked for anyway is refused whole.
			commands.Click("UI Root/UIStoreCoins/convert_coins_small/Buy");
			// OnBuy is sent directly, bypassing the disabled button. With 2 gems the big
			// conversion must change neither total.
			Commands.FindPath("UI Root/UIStoreCoins").SendMessage("OnBuy", "convert_coins_big");
			Seconds(1);
			Assert.Equal(2, Udm().GetInt("TotalGems", 0));
			Assert.Equal(1000, Udm().GetInt("TotalCoins", 0));
			// UseCoins refuses an amount larger than the balance and leaves the balance untouched.
			Assert.False(Udm().UseCoins(1001));
			Assert.Equal(1000, Udm().GetInt("TotalCoins", 0));
		}

		/// <summary>
		/// The store closed right after Buy: the count-up ends with all the bought coins, and
		/// opening the store again writes nothing over them.
		/// </summary>
		[Fact]
		public void CoinStoreClosedRightAfterBuyKeepsAllTheCoinsOnce()
		{
			Seconds(10);
			// Exactly the price, so gems end at 0.
			Udm().BoughtGems(5);
			Commands.FindPath("UI Root/UIMainMenu").SendMessage("OnCoinsStore");
			Seconds(1);
			Assert.True(commands.Click("UI Root/UIStoreCoins/convert_coins_small/Buy"));
			// Only three frames pass before Close, so the coin count-up is cut short. The stored
			// total must still be the full 1000.
			Commands.Frames(3);
			Assert.True(commands.Click("UI Root/UIStoreCoins/Close"));
			Seconds(1);
			Assert.False(IsShown("UIStoreCoins"));
			Assert.Equal(0, Udm().GetInt("TotalGems", 0));
			Assert.Equal(1000, Udm().GetInt("TotalCoins", 0));

			Assert.True(Udm().UseCoins(552));
			Commands.FindPath("UI Root/UIMainMenu").SendMessage("OnCoinsStore");
			Seconds(1);
			Assert.True(IsShown("UIStoreCoins"));
			// 1000 − 552 = 448. If reopening wrote the earlier total back, this would read 1000.
			Assert.Equal(448, Udm().GetInt("TotalCoins", 0));
		}

		[Fact]
		public void CharacterStoreTabsOpenFromMainMenuOnceShown()
		{
			Seconds(10);
			Assert.True(commands.Click("UI Root/UIMainMenu/TorrobexBar"));
			// This click comes as the store opens. The title staying "Characters" shows it did not
			// switch tabs, while the same click a second later does.
			commands.Click("UI Root/UIStoreChar/BtnWeapon");
			Assert.Equal("Characters", Text("UIStoreChar/Title"));
			Assert.NotNull(Commands.FindPath("UI Root/UIStoreChar/TabChar"));

			Seconds(1);
			Assert.True(commands.Click("UI Root/UIStoreChar/BtnWeapon"));
			Assert.Equal("Weapons", Text("UIStoreChar/Title"));
			Assert.NotNull(Commands.FindPath("UI Root/UIStoreChar/TabWeapon"));
			Assert.Null(Commands.FindPath("UI Root/UIStoreChar/TabChar"));
		}

		/// <summary>
		/// A level-1 player wins fight 1 for the first time: back on the world map the rating prompt
		/// shows, and the win completed level 1's fight goal.
		/// </summary>
		[Fact]
		public void FightWonCountsForGoalsAndShowsRatingPromptOnWorldMap()
		{
			Boot();
			Udm().SetInt("RobotFinishedLevel", 0);
			Udm().SetInt("PlayerLevel", 1);
			// The tutorial's two cards are granted by hand, so the loadout can be filled without
			// playing the tutorial.
			GSRobot.GetDataRobotMode().GetAttack("Punch").SetOwnedByPlayer(true);
			GSRobot.GetDataRobotMode().GetAttack("Rocket").SetOwnedByPlayer(true);
			Assert.True(commands.Click("UI Root/UIMainMenu/StartGroup/Start"));
			Seconds(1);
			Assert.False(IsShown("UIRatingPrompt1"));
			commands.Run("click UI Root/UIWorldMap/Fight1");
			Seconds(1);
			Assert.True(commands.Click("UI Root/UIKaijuSelect/Fight"));
			Seconds(3);
			Assert.True(commands.Click("UI Root/UIRobotTitleCard/Continue"));
			Seconds(1);
			EquipAndPlay();
			// The base helper returns the name of the comic the fight ends on; a win in fight 1
			// gives "Comics002".
			Assert.Equal("Comics002", FightUntilSummary(true));
			Assert.True(commands.Click("UI Root/UIRobotSummary/Continue"));
			Seconds(1);

			Assert.Equal("mainmenu", StateName());
			Assert.True(IsShown("UIRatingPrompt1"));
			// The default 0 is not Completed, so this proves the win marked level 1's fight goal
			// done.
			Assert.Equal((int)AchievementState.Completed, Udm().GetInt("_Goal01Fight.State", 0));
			Assert.True(commands.Click("UI Root/UIRatingPrompt1/Feedback"));
			Seconds(1);
			Assert.False(IsShown("UIRatingPrompt1"));
			// After feedback, RateCanShow is false. Even an explicit RateShowOnWM does not bring
			// the prompt back on the world map.
			Assert.False(UserDataMgr.RateCanShow());

			// Asked again after feedback was sent: the world map no longer shows it.
			UserDataMgr.RateShowOnWM();
			GameMgr.Instance.GetUIMgr().ShowUI("UIWorldMap");
			Seconds(1);
			Assert.False(IsShown("UIRatingPrompt1"));
		}

		[Fact]
		public void RatingPromptLoveLeadsToRate()
		{
			BootAndShow("UIRatingPrompt1", null);
			Assert.True(commands.Click("UI Root/UIRatingPrompt1/Love"));
			Seconds(1);
			Assert.True(IsShown("UIRatingPrompt2"));
			Assert.True(commands.Click("UI Root/UIRatingPrompt2/Rate"));
			Seconds(1);
			Assert.False(IsShown("UIRatingPrompt2"));
			Assert.Equal((int)RateState.Rated, Udm().GetInt("CurrentRatingState", 0));
			Assert.False(UserDataMgr.RateCanShow());
		}

		[Fact]
		public void MysteryBoxPaysItsPrizeThenShowsTheDailyReward()
		{
			Hashtable param = new Hashtable();
			// The "iswin" entry is passed as the code that opens the box would pass it.
			param.Add("iswin", true);
			BootAndShow("UIMysteryBox", param);
			Assert.NotNull(Commands.FindPath("UI Root/UIMysteryBox/Closed/TapToOpen"));
			Assert.True(commands.Click("UI Root/UIMysteryBox/Closed/Box"));
			Seconds(0.5f);
			string won = Text("UIMysteryBox/Opened/Desc");

			// The tap that opened the box does not close it within its first second.
			commands.Run("tap");
			Assert.True(IsShown("UIMysteryBox"));
			// Nothing is paid while the box is still on screen; the sum of both totals stays 0.
			Assert.Equal(0, Udm().GetInt("TotalCoins", 0) + Udm().GetInt("TotalGems", 0));
			Seconds(1);
			commands.Run("tap");
			Seconds(1);

			Assert.False(IsShown("UIMysteryBox"));
			int coins = Udm().GetInt("TotalCoins", 0);
			int gems = Udm().GetInt("TotalGems", 0);
			// The label must name exactly the currency that was paid, with the other at 0: "You
			// just won 500 coins!" needs 500 coins and 0 gems. The label is passed as the failure
			// message.
			Assert.True(won == "You just won " + coins + " coins!" ? gems == 0 : won == "You just won " + gems + " gems!" && coins == 0, won);
			Assert.True(coins + gems > 0);
			Assert.True(IsShown("UIDailyReward"));
		}

		[Fact]
		public void GoalsOfALevelLetLevelUpGrantItWithItsCoins()
		{
			Seconds(10);
			AchievementMgr goals = GameMgr.Instance.GetAchievementMgr();
			// 60 + 40 = 100 coins, which meets level 0's coin goal on its own.
			Udm().AddCoins(60);
			Udm().AddCoins(40);
			// One counted run of 30 is not enough; the second completes the run goal.
			Udm().UpdateRunPlayCount(30f);
			Assert.False(goals.IsLevelComplete());
			Udm().UpdateRunPlayCount(30f);
			Assert.True(goals.IsLevelComplete());

			GameMgr.Instance.GetUIMgr().ShowUI("UILevelUp");
			Seconds(1);
			Assert.Equal(1, Udm().GetInt("PlayerLevel", 0));
			// 100 earned plus the 200 paid by the level-up.
			Assert.Equal(100 + 200, Udm().GetInt("TotalCoins", 0));
			GameObject amount = Commands.FindPath("UI Root/UILevelUp/GroupKey/CoinsAmount");
			// The amount label sits under either GroupKey or GroupNoKey, so both are tried.
			if (amount == null)
			{
				amount = Commands.FindPath("UI Root/UILevelUp/GroupNoKey/CoinsAmount");
			}
			Assert.Equal("200(c)", amount.GetComponent<UILabel>().text);

			// Level 1's goals count from now on; level 0's no longer do.
			Assert.False(goals.IsLevelComplete());
			Udm().AddCoins(300);
			// With level 1's coin goal met by the 300 coins, a fight-win notification completes
			// the level.
			GameMgr.Instance.GetNotifyMgr().PostNotify(NotifyType.RobotPlayerWin, this, new Hashtable());
			Assert.True(goals.IsLevelComplete());
			// Level 2's level-up pays 400 coins, which matches the 400(c) shown in RobotTest.
			Assert.Equal(400, Udm().GetLevelUpCoins(2));
		}

		[Fact]
		public void DailyRewardOnceADayAndInARowOfDays()
		{
			Seconds(10);
			DailyReward daily = GameMgr.Instance.GetDailyReward();
			Assert.True(daily.Exists());
			// Given marks today's reward as paid, so Exists turns false until the next day.
			daily.Given();
			Assert.False(daily.Exists());

			// Given yesterday for the first time: today is the second day.
			SetDailyStart(DateTime.Today.AddDays(-1), 1);
			Assert.True(daily.Exists());
			daily.Show();
			Seconds(1);
			Assert.True(IsShown("UIDailyReward"));
			// On day two the reward is 200 coins. Day 2 shows complete and day 3 still incomplete.
			Assert.Equal("200(c)", Text("UIDailyReward/Reward"));
			Assert.NotNull(Commands.FindPath("UI Root/UIDailyReward/Day2/Complete"));
			Assert.NotNull(Commands.FindPath("UI Root/UIDailyReward/Day3/Incomplete"));
			commands.Run("tap");
			Seconds(1);
			Assert.False(IsShown("UIDailyReward"));
			Assert.Equal(200, Udm().GetInt("TotalCoins", 0));
			Assert.False(daily.Exists());
			// Paying the reward raises the count from 1 to 2 and credits the 200 coins.
			Assert.Equal(2, Udm().GetInt("DailyRewardCount", 0));

			// A day missed: the row starts again at the first day.
			SetDailyStart(DateTime.Today.AddDays(-3), 2);
			// The last start is three days ago with a count of 2, so a day is missed. Given
			// restarts the streak at count 1 with today as its start day.
			daily.Given();
			Assert.Equal(1, Udm().GetInt("DailyRewardCount", 0));
			Assert.Equal(DateTime.Today.Day, Udm().GetInt("DailyRewardStartD", 0));
		}

		private static void SetDailyStart(DateTime start, int count)
		{
			// Year, month and day are stored as separate ints, and the count is the number of
			// consecutive days paid.
			Udm().SetInt("DailyRewardStartY", start.Year);
			Udm().SetInt("DailyRewardStartM", start.Month);
			Udm().SetInt("DailyRewardStartD", start.Day);
			Udm().SetInt("DailyRewardCount", count);
		}
	}
}
