// The reward and store screens: coin and character stores, mystery box, level-up,
// daily reward and rating prompts; and the goals of the first player levels.
using System.Reflection;
using UnityEngine;

namespace LORVINEX.Host
{
	public static class RewardScreens
	{
		public static void Build(GameObject uiRoot)
		{
			BuildStoreCoins(uiRoot);
			BuildStoreChar(uiRoot);
			BuildMysteryBox(uiRoot);
			BuildLevelUp(uiRoot);
			BuildDailyReward(uiRoot);
			BuildRatingPrompts(uiRoot);
			BuildGoals();

			// The character store's entry on the main menu.
			UIMainMenu menu = uiRoot.transform.Find("UIMainMenu").GetComponent<UIMainMenu>();
			Make.Button(menu.gameObject, "TorrobexBar", menu, "OnTorrobexBar");
		}

		/// <summary>
		/// The balances, then one row per Store item; the rows wire their own Buy buttons.
		/// </summary>
		private static void BuildStoreCoins(GameObject uiRoot)
		{
			UIStoreCoins store = Make.Panel<UIStoreCoins>(uiRoot, "UIStoreCoins");
			GameObject go = store.gameObject;
			// Only the coins label is stored in coinsDisplay; the gems label updates itself and
			// nothing keeps it.
			store.coinsDisplay = Balance(go, "Coins", PrefsTypes.TotalCoins, "(c)");
			Balance(go, "Gems", PrefsTypes.TotalGems, "(g)");
			// Resources.Load returns null when the Store asset is missing, and the loop then
			// throws. Rows are named by idIAP, so two infos with one id give two rows of the same
			// name.
			foreach (ResourcesStore.Info info in Resources.Load<ResourcesStore>("Store").infos)
			{
				UIIAPItem row = Make.Child<UIIAPItem>(go, info.idIAP);
				row.iapID = info.idIAP;
				row.parentUI = store;
				// numCoins 500 reads "500(c)"; the price starts empty.
				row.lblName = Make.Label(row.gameObject, "Name", info.numCoins + "(c)");
				row.lblPrice = Make.Label(row.gameObject, "Price", string.Empty);
				row.btnBuy = Make.Button(row.gameObject, "Buy", null, null);
			}
			Make.Button(go, "Close", store, "OnCancel");
		}

		private static UILabel Balance(GameObject parent, string name, string prefName, string postfix)
		{
			UILabel label = Make.Label(parent, name, string.Empty);
			PrefsIntLabel updater = label.gameObject.AddComponent<PrefsIntLabel>();
			updater.prefName = prefName;
			updater.postfix = postfix;
			return label;
		}

		private static void BuildStoreChar(GameObject uiRoot)
		{
			UIStoreChar store = Make.Panel<UIStoreChar>(uiRoot, "UIStoreChar");
			GameObject go = store.gameObject;
			store.titleLabel = Make.Label(go, "Title", string.Empty);
			// Each tab is a "Btn" button and a "Tab" panel with the same suffix; only the panel is
			// stored.
			store.tabChar = Tab(store, "Char", "OnTabChar");
			store.tabWeapon = Tab(store, "Weapon", "OnTabWeapon");
			store.tabPower = Tab(store, "Power", "OnTabPower");
			store.tabVehicle = Tab(store, "Vehicle", "OnTabVehicle");
			store.tabItem = Tab(store, "Item", "OnTabItem");
			store.titleChar = "Characters";
			store.titleWeapon = "Weapons";
			store.titlePower = "Power-ups";
			store.titleVehicle = "Vehicles";
			store.titleItem = "Items";
			Make.Button(go, "Restore", store, "OnRestorePurchase");
			Make.Button(go, "Close", store, "OnCancel");
		}

		private static UIPanel Tab(UIStoreChar store, string name, string methodName)
		{
			Make.Button(store.gameObject, "Btn" + name, store, methodName);
			return Make.Child<UIPanel>(store.gameObject, "Tab" + name);
		}

		private static void BuildMysteryBox(GameObject uiRoot)
		{
			UIMysteryBox box = Make.Panel<UIMysteryBox>(uiRoot, "UIMysteryBox");
			GameObject go = box.gameObject;
			box.groupClose = Make.Child<UIWidget>(go, "Closed");
			Make.Button(box.groupClose.gameObject, "Box", box, "OnBoxClick");
			box.labelTapOpen = Make.Label(box.groupClose.gameObject, "TapToOpen", "Tap the box to open it");
			box.labelWaiting = Make.Label(box.groupClose.gameObject, "Waiting", "waiting");
			box.groupOpen = Make.Child<UIWidget>(go, "Opened");
			box.labelPrize = Make.Label(box.groupOpen.gameObject, "Prize", string.Empty);
			box.labelDesc = Make.Label(box.groupOpen.gameObject, "Desc", string.Empty);
			box.labelDesc2 = Make.Label(box.groupOpen.gameObject, "Desc2", string.Empty);
			box.spriteReward = Make.Child<UISprite>(box.groupOpen.gameObject, "Reward");
			box.textureReward = Make.Child<UITexture>(box.groupOpen.gameObject, "RewardPicture");
			box.prizeCoins = Prize(PrizeType.Coins, "coins");
			box.prizeGems = Prize(PrizeType.Gems, "gems");
			Make.Button(go, "Terms", box, "OnTOCHyperlink");
		}

		private static UIMysteryBox.PrizeData Prize(PrizeType type, string locName)
		{
			UIMysteryBox.PrizeData prize = new UIMysteryBox.PrizeData();
			prize.type = type;
			// Neither prize gets an icon name.
			prize.iconName = string.Empty;
			prize.locName = locName;
			return prize;
		}

		private static void BuildLevelUp(GameObject uiRoot)
		{
			UILevelUp levelUp = Make.Panel<UILevelUp>(uiRoot, "UILevelUp");
			levelUp.groupKey = LevelUpGroup(levelUp.gameObject, "GroupKey", "Level up! New key");
			levelUp.groupNoKey = LevelUpGroup(levelUp.gameObject, "GroupNoKey", "Level up!");
			levelUp.lblNotif = Make.Label(levelUp.gameObject, "Notif", string.Empty);
		}

		private static GameObject LevelUpGroup(GameObject parent, string name, string title)
		{
			GameObject group = Make.Child(parent, name);
			Make.Label(group, "Title", title);
			Make.Label(group, "CoinsAmount", string.Empty);
			return group;
		}

		/// <summary>
		/// One widget a day of the DataConstants prizes.
		/// </summary>
		private static void BuildDailyReward(GameObject uiRoot)
		{
			UIDailyReward daily = Make.Panel<UIDailyReward>(uiRoot, "UIDailyReward");
			daily.reward = Make.Label(daily.gameObject, "Reward", string.Empty);
			// One widget per prize: seven prizes give Day1 to Day7, numbered from one while days[]
			// counts from zero.
			daily.days = new UIWidget[Resources.Load<DataConstants>("DataConstants").prizes.Length];
			for (int i = 0; i < daily.days.Length; i++)
			{
				UIWidget day = Make.Child<UIWidget>(daily.gameObject, "Day" + (i + 1));
				GameObject complete = Make.Child(day.gameObject, "Complete");
				Make.Label(complete, "DayComplete", string.Empty);
				GameObject incomplete = Make.Child(day.gameObject, "Incomplete");
				Make.Label(incomplete, "DayIncomplete", string.Empty);
				Make.Label(incomplete, "CoinsIncomplete", string.Empty);
				daily.days[i] = day;
			}
		}

		private static void BuildRatingPrompts(GameObject uiRoot)
		{
			UIRatingPrompt1 prompt1 = Make.Panel<UIRatingPrompt1>(uiRoot, "UIRatingPrompt1");
			Make.Label(prompt1.gameObject, "Question", "Do you love this game?");
			Make.Button(prompt1.gameObject, "Love", prompt1, "OnLoveBtn");
			Make.Button(prompt1.gameObject, "Feedback", prompt1, "OnFeedbackBtn");
			Make.Button(prompt1.gameObject, "NotNow", prompt1, "OnCancel");

			UIRatingPrompt2 prompt2 = Make.Panel<UIRatingPrompt2>(uiRoot, "UIRatingPrompt2");
			Make.Label(prompt2.gameObject, "Question", "Would you rate it in the store?");
			Make.Button(prompt2.gameObject, "Rate", prompt2, "OnRateBtn");
			Make.Button(prompt2.gameObject, "NotNow", prompt2, "OnCancel");
		}

		/// <summary>
		/// The goals of player levels 0 to 2, each a DataAchievement that registers with
		/// AchievementMgr on Start. Their names are their saved keys.
		/// </summary>
		private static void BuildGoals()
		{
			// Each name is a saved key, so a renamed goal no longer reads the progress saved under
			// its old name. The holder is made with no parent, outside uiRoot.
			GameObject goals = new GameObject("_DataGoals");
			// Two goals per level, and later levels ask more of the same kinds: coins 100, 300,
			// 600 and runs 2, then 4.
			Goal(goals, "_Goal00Coins", 0, "Collect {0} coins", NotifyType.CoinEarned, 100);
			Goal(goals, "_Goal00Runs", 0, "Play {0} runs", NotifyType.RunPlayCountUpdate, 2);
			Goal(goals, "_Goal01Fight", 1, "Win {0} fight", NotifyType.RobotPlayerWin, 1);
			Goal(goals, "_Goal01Coins", 1, "Collect {0} coins", NotifyType.CoinEarned, 300);
			Goal(goals, "_Goal02Runs", 2, "Play {0} runs", NotifyType.RunPlayCountUpdate, 4);
			Goal(goals, "_Goal02Coins", 2, "Collect {0} coins", NotifyType.CoinEarned, 600);
		}

		private static void Goal(GameObject parent, string name, int level, string description, NotifyType notify, int count)
		{
			DataAchievement goal = Make.Child<DataAchievement>(parent, name);
			goal.playerLevel = level;
			// description is non-public and is set by reflection; if the field is renamed,
			// GetField returns null and SetValue throws NullReferenceException.
			typeof(DataAchievement).GetField("description", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(goal, description);
			// The new DataAchievement must already hold at least one condition, or this throws.
			goal.conditions[0].notify = notify;
			goal.conditions[0].type = AchievementCondType.Track;
			goal.conditions[0].count = count;
		}
	}
}
