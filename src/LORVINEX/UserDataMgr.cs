/*
 * Keeps every saved value as a string in PlayerPrefs and keeps a separate index string that
 * records which keys it holds and each one's type. Read treats a key as absent unless the index
 * lists it, even if PlayerPrefs has a value under that key. Write stores the value first and then
 * adds or retypes the key's entry in the index. The typed getters parse with the invariant culture
 * and fall back to a default. Coin and gem totals go through AddToTotal, which never lets them
 * drop below zero. Only Save, and the methods that call it, flush PlayerPrefs to disk.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace LORVINEX
{
	/// <summary>
	/// Saved player data. Each value is a string in PlayerPrefs under its own key; the list of keys
	/// held here, each with its type (i = int/bool, f = float, s = string), is kept in PlayerPrefs
	/// under KEYS as "\nkey=t\nkey=t\n". A key missing from that list counts as absent.
	/// </summary>
	public class UserDataMgr
	{
		/// <summary>
		/// PlayerPrefs key that holds the index string itself.
		/// </summary>
		private const string KEYS = "UserDataMgr.Keys";

		public UserDataMgr()
		{
			// Starting values are written only when neither total is indexed. If GameMgr is not up
			// yet, SetStartingValues writes nothing, and the next construction tries again.
			if (!HasKey(PrefsTypes.TotalCoins) && !HasKey(PrefsTypes.TotalGems))
			{
				SetStartingValues();
			}
		}

		// ---------------------------------------------------------------- store

		private static string GetIndex()
		{
			string idx = PlayerPrefs.GetString(KEYS, "\n");
			if (string.IsNullOrEmpty(idx))
			{
				// A stored empty index is treated as "\n", so the index always starts with a
				// separator and every entry can be found as "\nkey=".
				return "\n";
			}
			return idx;
		}

		/// <summary>
		/// Type letter of the key, or '\0' when the key is not held.
		/// </summary>
		private static char GetKeyType(string key)
		{
			string idx = GetIndex();
			// The leading newline and trailing '=' make the match exact: "\nCoins=" cannot match
			// inside "\nTotalCoins=i", and "\nTotal=" cannot match "TotalCoins=".
			string entry = "\n" + key + "=";
			int i = idx.IndexOf(entry, StringComparison.Ordinal);
			if (i < 0)
			{
				return '\0';
			}
			// The type is the character after '='. For example, the index "\nTotalCoins=i\n" gives
			// 'i' for TotalCoins.
			return idx[i + entry.Length];
		}

		private static string Read(string key)
		{
			if (GetKeyType(key) == '\0')
			{
				// A value under this key that is not listed in the index, such as one
				// MigratePlayerPrefsKey has not yet taken in, reads as null.
				return null;
			}
			return PlayerPrefs.GetString(key, string.Empty);
		}

		private static void Write(string key, string value, char type)
		{
			PlayerPrefs.SetString(key, value);

			string idx = GetIndex();
			string entry = "\n" + key + "=";
			int i = idx.IndexOf(entry, StringComparison.Ordinal);
			if (i < 0)
			{
				// The index always ends with "\n", so appending "key=t\n" keeps the format. For
				// example, "\n" becomes "\nGems=i\n".
				idx = idx + key + "=" + type + "\n";
			}
			else if (idx[i + entry.Length] != type)
			{
				int t = i + entry.Length;
				// Only the single type character is replaced; the rest of the index is kept as it
				// was.
				idx = idx.Substring(0, t) + type + idx.Substring(t + 1);
			}
			else
			{
				// The key is already listed with the same type, so the index is not rewritten.
				return;
			}
			PlayerPrefs.SetString(KEYS, idx);
		}

		private static int ReadInt(string key, int defaultValue)
		{
			string s = Read(key);
			if (s == null)
			{
				return defaultValue;
			}
			int i;
			if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
			{
				return i;
			}
			float f;
			// A value that is not a plain integer is tried as a float and truncated toward zero:
			// "2.9" gives 2 and "-2.9" gives -2. Anything else returns the default.
			if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
			{
				return (int)f;
			}
			return defaultValue;
		}

		private static void WriteInt(string key, int value)
		{
			Write(key, value.ToString(CultureInfo.InvariantCulture), 'i');
		}

		public static void AddToPrefsInt(string key, int amount)
		{
			// Unlike AddToTotal, this adds the amount with no lower limit, so a count can go
			// negative.
			WriteInt(key, ReadInt(key, 0) + amount);
		}

		public bool HasKey(string key)
		{
			return GetKeyType(key) != '\0';
		}

		public int GetInt(string key)
		{
			return ReadInt(key, 0);
		}

		public int GetInt(string key, int defaultValue)
		{
			return ReadInt(key, defaultValue);
		}

		public void SetInt(string key, int value)
		{
			WriteInt(key, value);
		}

		/// <summary>
		/// The change is flushed to disk only when save is true.
		/// </summary>
		public void AddInt(string key, int amount, bool save)
		{
			AddToPrefsInt(key, amount);
			if (save)
			{
				Save();
			}
		}

		public float GetFloat(string key)
		{
			string s = Read(key);
			float f;
			if (s != null && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
			{
				return f;
			}
			return 0f;
		}

		public void SetFloat(string key, float value)
		{
			// The "R" round-trip format writes the float so that parsing it back gives the same
			// value.
			Write(key, value.ToString("R", CultureInfo.InvariantCulture), 'f');
		}

		public string GetString(string key, string defaultValue)
		{
			string s = Read(key);
			if (s == null)
			{
				return defaultValue;
			}
			return s;
		}

		public void SetString(string key, string value)
		{
			Write(key, value, 's');
		}

		public bool GetBool(string key, bool defaultValue)
		{
			// Any nonzero stored int reads as true. A stored "0.5" truncates to 0 and reads as
			// false.
			return ReadInt(key, defaultValue ? 1 : 0) != 0;
		}

		public void SetBool(string key, bool value)
		{
			WriteInt(key, value ? 1 : 0);
		}

		public void ToggleBool(string key)
		{
			SetBool(key, !GetBool(key, false));
		}

		public void Save()
		{
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Takes in a value saved straight into PlayerPrefs under key by older versions.
		/// </summary>
		public void MigratePlayerPrefsKey(string key)
		{
			string s = PlayerPrefs.GetString(key, string.Empty);
			if (string.IsNullOrEmpty(s))
			{
				return;
			}
			int i;
			float f;
			// The value is kept as it is and only gets an index entry. An int parse is tried
			// before a float parse, so "5" is indexed as 'i', "5.5" as 'f' and anything else as
			// 's'.
			if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
			{
				Write(key, s, 'i');
			}
			else if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
			{
				Write(key, s, 'f');
			}
			else
			{
				Write(key, s, 's');
			}
		}

		public void ResetSaveData()
		{
			foreach (string line in GetIndex().Split('\n'))
			{
				if (line.Length > 2)
				{
					// Each index line is "key=t". Lines of two characters or fewer, such as the
					// empty lines from the split, are skipped. Dropping the last two characters
					// leaves the key, whose value is blanked rather than deleted.
					PlayerPrefs.SetString(line.Substring(0, line.Length - 2), string.Empty);
				}
			}
			// With the index emptied, every key reads as absent before the starting values are
			// written again.
			PlayerPrefs.SetString(KEYS, "\n");
			SetStartingValues();
			Save();
			Util.Log("Save data reset");
			PostNotify(NotifyType.PlayerPrefsReset, null);
		}

		/// <summary>
		/// {"data":{key:value,...}} with the keys in ordinal order and values of their saved type.
		/// </summary>
		public string ToJSONNormalized()
		{
			List<string> keys = new List<string>();
			Dictionary<string, char> types = new Dictionary<string, char>();
			foreach (string line in GetIndex().Split('\n'))
			{
				if (line.Length > 2)
				{
					string key = line.Substring(0, line.Length - 2);
					keys.Add(key);
					types[key] = line[line.Length - 1];
				}
			}
			// Ordinal sorting makes the output independent of the order in the index and of the
			// culture.
			keys.Sort(string.CompareOrdinal);

			Dictionary<string, object> data = new Dictionary<string, object>();
			foreach (string key in keys)
			{
				if (types[key] == 'i')
				{
					// Bools are stored as 'i' entries, so they come out as 0 or 1.
					data[key] = GetInt(key);
				}
				else if (types[key] == 'f')
				{
					data[key] = GetFloat(key);
				}
				else
				{
					// 's' entries and any other type letter are written as strings.
					data[key] = GetString(key, string.Empty);
				}
			}
			Dictionary<string, object> root = new Dictionary<string, object>();
			root["data"] = data;
			return ALTMiniJSON.Json.Serialize(root);
		}

		/// <summary>
		/// Stores every value of the "data" object of json (as written by ToJSONNormalized).
		/// </summary>
		public void LoadFromJSON(string json, bool save)
		{
			Dictionary<string, object> root = ALTMiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
			if (root == null || !root.ContainsKey("data"))
			{
				Util.LogWarning("LoadFromJSON: no data");
				return;
			}
			Dictionary<string, object> data = root["data"] as Dictionary<string, object>;
			if (data == null)
			{
				return;
			}
			foreach (KeyValuePair<string, object> kv in data)
			{
				// Any value that is not one of these four types is skipped. A bool is stored as
				// the int 1 or 0, and a double is narrowed to float.
				if (kv.Value is int)
				{
					SetInt(kv.Key, (int)kv.Value);
				}
				else if (kv.Value is double)
				{
					SetFloat(kv.Key, (float)(double)kv.Value);
				}
				else if (kv.Value is bool)
				{
					SetBool(kv.Key, (bool)kv.Value);
				}
				else if (kv.Value is string)
				{
					SetString(kv.Key, (string)kv.Value);
				}
			}
			if (save)
			{
				Save();
			}
		}

		// ---------------------------------------------------------------- coins and gems

		private void AddToTotal(string key, int amount)
		{
			// The total is clamped at zero. For example, a total of 30 with an amount of -50
			// becomes 0.
			SetInt(key, Math.Max(0, GetInt(key, 0) + amount));
		}

		/// <summary>
		/// Coins picked up in a run: counted for the run and added to the total.
		/// </summary>
		public void AddCoins(int amount)
		{
			// The run's count is added without clamping; only the total is clamped.
			AddToPrefsInt(PrefsTypes.CurrentCoins, amount);
			AddToTotal(PrefsTypes.TotalCoins, amount);

			Hashtable data = new Hashtable();
			data.Add("count", amount);
			PostNotify(NotifyType.CoinEarned, data);
		}

		public void ResetCoinsForGameState()
		{
			SetInt(PrefsTypes.CurrentCoins, 0);
			SetInt(PrefsTypes.CurrentEnemyKill, 0);
			SetInt(PrefsTypes.CurrentPerfectGroup, 0);
			SetInt(PrefsTypes.RunPlayerDistance, 0);
		}

		public bool UseCoins(int amount)
		{
			int total = GetInt(PrefsTypes.TotalCoins, 0);
			if (total < amount)
			{
				// An amount equal to the total succeeds and leaves 0.
				return false;
			}
			SetInt(PrefsTypes.TotalCoins, total - amount);
			return true;
		}

		public bool UseGems(int amount)
		{
			int total = GetInt(PrefsTypes.TotalGems, 0);
			if (total < amount)
			{
				return false;
			}
			SetInt(PrefsTypes.TotalGems, total - amount);
			return true;
		}

		public void EarnedCoins(int amount)
		{
			AddToTotal(PrefsTypes.TotalCoins, amount);
		}

		public void EarnedGems(int amount)
		{
			AddToTotal(PrefsTypes.TotalGems, amount);
			// Gems are also tallied as earned or bought, which coins are not.
			AddToPrefsInt(PrefsTypes.EarnedGems, amount);
		}

		public void BoughtCoins(int amount)
		{
			AddToTotal(PrefsTypes.TotalCoins, amount);
		}

		public void BoughtGems(int amount)
		{
			AddToTotal(PrefsTypes.TotalGems, amount);
			AddToPrefsInt(PrefsTypes.BoughtGems, amount);
		}

		public void EarnedPrize(PrizeData prize)
		{
			if (prize == null)
			{
				return;
			}
			if (prize.type == PrizeType.Coins)
			{
				EarnedCoins(prize.amount);
			}
			else if (prize.type == PrizeType.Gems)
			{
				EarnedGems(prize.amount);
			}
			else
			{
				// Prize types other than coins and gems are only logged.
				Util.Log("Prize not stored: " + prize.ToString() + " " + prize.id);
			}
		}

		// ---------------------------------------------------------------- level and runs

		public int GetLevelUpCoins(int level)
		{
			DataConstants dc = GetDataConstants();
			if (dc == null)
			{
				return 0;
			}
			// For example, a multiplier of 10 at level 3 gives 30 coins. Without GameMgr it gives
			// 0.
			return dc.levelUpRewardMult * level;
		}

		/// <summary>
		/// Raises PlayerLevel by one, pays its coins and starts the counts since level-up again.
		/// </summary>
		public void LevelUp(float timeSinceLevelUp)
		{
			// When PlayerLevel is absent it reads as 0, so the first level-up sets it to 1.
			int level = GetInt(PrefsTypes.PlayerLevel, 0) + 1;
			SetInt(PrefsTypes.PlayerLevel, level);
			EarnedCoins(GetLevelUpCoins(level));
			// RunsSinceLevelUp is read here, before it is reset below.
			Util.Log("Level up to " + level + " after " + timeSinceLevelUp + " s and " + GetInt(PrefsTypes.RunsSinceLevelUp, 0) + " runs");

			SetInt(PrefsTypes.RunsSinceLevelUp, 0);
			SetFloat(PrefsTypes.TimeSinceLevelUp, 0f);
			// The local date is written as yyyy-MM-dd in the invariant culture.
			SetString(PrefsTypes.DateSinceLevelUp, DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
			Save();

			Hashtable data = new Hashtable();
			data.Add("level", level);
			PostNotify(NotifyType.PlayerLevelUp, data);
		}

		public int GetRunCount()
		{
			return GetInt(PrefsTypes.PlayCountRun, 0);
		}

		/// <summary>
		/// Counts one more run and adds timeInRun to the run time totals.
		/// </summary>
		public void UpdateRunPlayCount(float timeInRun)
		{
			AddToPrefsInt(PrefsTypes.PlayCount, 1);
			AddToPrefsInt(PrefsTypes.PlayCountRun, 1);
			AddToPrefsInt(PrefsTypes.RunsSinceLevelUp, 1);

			float total = GetFloat(PrefsTypes.TotalRunTime) + timeInRun;
			SetFloat(PrefsTypes.TotalRunTime, total);
			// PlayCountRun was just raised, so this divides by the new count. For example, 120 s
			// over 3 runs gives an average of 40.
			SetFloat(PrefsTypes.AverageRunTime, total / GetRunCount());

			// A payload, so that goals can count runs (DataAchievement ignores events without one).
			PostNotify(NotifyType.RunPlayCountUpdate, new Hashtable());
		}

		/// <summary>
		/// Keeps the best distance and coins of a run, posting RunNewDistanceRecord/RunNewCoinRecord
		/// when one is beaten.
		/// </summary>
		public void UpdateHighScore()
		{
			// The coin record is checked before the player lookup, so it is kept even when no
			// player exists.
			int coins = GetInt(PrefsTypes.CurrentCoins, 0);
			if (coins > GetInt(PrefsTypes.HighScoreCoins, 0))
			{
				SetInt(PrefsTypes.HighScoreCoins, coins);
				PostNotify(NotifyType.RunNewCoinRecord, null);
			}

			if (GameMgr.Instance == null || GameMgr.Instance.GetPlayerGO() == null)
			{
				return;
			}
			RunnerController rc = GameMgr.Instance.GetPlayerGO().GetComponent<RunnerController>();
			if (rc == null)
			{
				return;
			}
			// The run's distance is that of its ground and sky runners together.
			int distance = 0;
			PlayableGameState state = (PlayableGameState)GameMgr.Instance.GetGameStateMgr().GetCurrentState();
			// Passing true also includes inactive runners. Runners of 500 and 200 save 700 as
			// RunPlayerDistance. The rc found above is used only to check that a player exists.
			foreach (RunnerController runner in state.GetRootGO().GetComponentsInChildren<RunnerController>(true))
			{
				distance += runner.GetTotalTravelDistance();
			}
			SetInt(PrefsTypes.RunPlayerDistance, distance);
			if (distance > GetInt(PrefsTypes.HighScoreDistance, 0))
			{
				SetInt(PrefsTypes.HighScoreDistance, distance);
				PostNotify(NotifyType.RunNewDistanceRecord, null);
			}
		}

		// ---------------------------------------------------------------- rating prompt

		private static RateState GetRateState()
		{
			// When no state is saved, it reads as None.
			return (RateState)ReadInt(PrefsTypes.CurrentRatingState, (int)RateState.None);
		}

		public static bool RateCanShow()
		{
			RateState state = GetRateState();
			// Rated and SentFeedback both keep the prompt from showing again.
			return state == RateState.None || state == RateState.ShowOnWorldMap;
		}

		public static void RateFeedback()
		{
			WriteInt(PrefsTypes.CurrentRatingState, (int)RateState.SentFeedback);
		}

		public static void RateRated()
		{
			WriteInt(PrefsTypes.CurrentRatingState, (int)RateState.Rated);
		}

		public static void RateShowOnWM()
		{
			// The state changes only from None, so it never overrides Rated or SentFeedback.
			if (GetRateState() == RateState.None)
			{
				WriteInt(PrefsTypes.CurrentRatingState, (int)RateState.ShowOnWorldMap);
			}
		}

		// ---------------------------------------------------------------- others

		public bool IsFBLoggedIn()
		{
			return GetInt(PrefsTypes.FacebookLoginState, 0) == (int)TorrobexPlatformMgr.FacebookLoginState.LoggedIn;
		}

		public string GetPrizeName(string code)
		{
			InfoPrize info = DataPrize.GetByCode(code);
			if (info == null)
			{
				// An unknown code is returned as its own name.
				return code;
			}
			return info.name;
		}

		private void SetStartingValues()
		{
			DataConstants dc = GetDataConstants();
			if (dc == null)
			{
				return;
			}
			SetInt(PrefsTypes.TotalCoins, dc.startingCoins);
			SetInt(PrefsTypes.TotalGems, dc.startingGems);
		}

		private DataConstants GetDataConstants()
		{
			if (GameMgr.Instance == null)
			{
				return null;
			}
			return GameMgr.Instance.GetDataConstants();
		}

		private void PostNotify(NotifyType type, Hashtable data)
		{
			// Without GameMgr or its NotifyMgr, nothing is posted. Otherwise this manager is the
			// sender.
			if (GameMgr.Instance == null || GameMgr.Instance.GetNotifyMgr() == null)
			{
				return;
			}
			GameMgr.Instance.GetNotifyMgr().PostNotify(type, this, data);
		}
	}
}
