/*
 * Keeps registered achievements in a single list and answers questions about the ones tied to one
 * player level, by default the level stored under "PlayerLevel" in the user data. Register appends
 * to the list, and IsLevelComplete, GetCurrentList and GetDebugString each filter it by level.
 * GetDebugString returns text only while ToggleGoalsDebug has switched the debug flag on.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LORVINEX
{
	public class AchievementMgr
	{
		private List<DataAchievement> activeList = new List<DataAchievement>();
		private bool goalsDebug;

		public void Init()
		{

		}

		public void Register(DataAchievement da)
		{
			activeList.Add(da);	
		}

		/// <summary>
		/// A level counts as complete only when it has at least one achievement and none of them is
		/// incomplete, so a level with no achievements returns false. The default of -1 means the
		/// stored player level is used.
		/// </summary>
		public bool IsLevelComplete(int level = -1)
		{
			if (level == -1)
			{
				level = GameMgr.GetUDM().GetInt("PlayerLevel", 0);
			}

			// The loop stops at the first incomplete achievement, since one is enough to fail the
			// level.
			bool foundOneForlevel = false;
			bool foundOneIncomplete = false;

			foreach (DataAchievement d in activeList)
			{
				if (d.playerLevel != level)
					continue;

				foundOneForlevel = true;

				if (!d.IsCompleted())
				{
					foundOneIncomplete = true;
					break;
				}
			}

			if (foundOneIncomplete)
				return false;

			if (foundOneForlevel)
				return true;

			return false;
		}

		public DataAchievement[] GetCurrentList()
		{
			List<DataAchievement> list = new List<DataAchievement>();

			int level = GameMgr.GetUDM().GetInt("PlayerLevel", 0);
			foreach (DataAchievement da in activeList)
			{
				if (da.playerLevel != level)
					continue;
				Util.Log("Current achievements " + da.name);
				list.Add(da);
			}
			return list.ToArray();
		}

		public void OnComplete(Notify n)
		{
		}

		public void ToggleGoalsDebug()
		{
			goalsDebug = !goalsDebug;	
		}

		public string GetDebugString()
		{
			if (!goalsDebug)
				return string.Empty;

			string info = string.Empty;

			int level = GameMgr.GetUDM().GetInt("PlayerLevel", 0);

			foreach (DataAchievement da in activeList)
			{
				// Null entries are skipped here before their fields are read.
				if (da == null)
				{
					continue;
				}

				if (da.playerLevel != level)
					continue;

				info += da.GetDebugString() + "\n";
			}

			return info;
		}
	}
}
