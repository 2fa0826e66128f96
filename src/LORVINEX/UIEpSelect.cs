using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// The episode select the main menu opens: each button starts the run of its episode.
	/// </summary>
	public class UIEpSelect : UIBase
	{
		/// <summary>
		/// Starts that episode's run, as the cheat panel's OnPlayRun does.
		/// </summary>
		public void OnEpisode(int episode)
		{
			if (!CanClickButtons() || GetGameStateMgr() == null)
			{
				return;
			}
			// The gate closes episodes as it closes the world map's levels.
			if (UIWorldMap.IsGateHit())
			{
				GetUIMgr().ShowUI("UIGateSubscription_Lantevia");
				return;
			}
			GetUIMgr().HideActiveUI();
			GameMgr.GetUDM().SetInt("RunCurrentLevel", episode);
			GetGameStateMgr().SetState("prerun");
		}
	}
}
