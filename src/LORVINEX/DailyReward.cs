using UnityEngine;
using System;
using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// One reward a calendar day. DailyRewardStartY/M/D hold the first day of the current run of
	/// days in a row and DailyRewardCount the rewards given since; a missed day starts again at
	/// day 0.
	/// </summary>
	public class DailyReward
	{
		public bool Exists()
		{
			return GetDay() >= 0;
		}

		/// <summary>
		/// Shows UIDailyReward with param "days" = today's index in the run of days.
		/// </summary>
		public void Show()
		{
			int day = GetDay();
			if (day < 0 || GameMgr.Instance == null || GameMgr.Instance.GetUIMgr() == null)
			{
				return;
			}
			Hashtable param = new Hashtable();
			param.Add("days", day);
			GameMgr.Instance.GetUIMgr().ShowUI("UIDailyReward", param);
		}

		public void Given()
		{
			int day = GetDay();
			if (day < 0)
			{
				return;
			}
			UserDataMgr udm = GameMgr.GetUDM();
			if (day == 0)
			{
				DateTime today = DateTime.Today;
				udm.SetInt(PrefsTypes.DailyRewardStartY, today.Year);
				udm.SetInt(PrefsTypes.DailyRewardStartM, today.Month);
				udm.SetInt(PrefsTypes.DailyRewardStartD, today.Day);
			}
			udm.SetInt(PrefsTypes.DailyRewardCount, day + 1);
			udm.Save();
		}

		/// <summary>
		/// Index of today's reward in the run of days, or -1 when it was already given today.
		/// </summary>
		private int GetDay()
		{
			UserDataMgr udm = GameMgr.GetUDM();
			int count = udm.GetInt(PrefsTypes.DailyRewardCount, 0);
			if (count <= 0 || !udm.HasKey(PrefsTypes.DailyRewardStartY))
			{
				return 0;
			}
			DateTime start = new DateTime(udm.GetInt(PrefsTypes.DailyRewardStartY, 1),
				udm.GetInt(PrefsTypes.DailyRewardStartM, 1), udm.GetInt(PrefsTypes.DailyRewardStartD, 1));
			int daysPassed = (DateTime.Today - start).Days;
			if (daysPassed == count)
			{
				return count;
			}
			if (daysPassed < count)
			{
				return -1;
			}
			return 0;
		}
	}
}
