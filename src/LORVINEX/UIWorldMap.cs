using UnityEngine;
using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// World map: each city button runs a level (OnRun) or opens a kaiju fight (OnFight). It also
	/// holds the platform registration gate (UDM LanteviaRegGateHit, set by a failed heartbeat).
	/// </summary>
	public class UIWorldMap : UIBase
	{
		public int fastUnlockCost = 0;		// Coins to unlock a fight above the player level; 0 shows it locked.

		public override void Show(Hashtable param)
		{
			base.Show(param);
			CheckShowRegistration();

			// A rating prompt asked for by RateShowOnWM (after a fight won) is shown once.
			UserDataMgr udm = GameMgr.GetUDM();
			if (udm.GetInt(PrefsTypes.CurrentRatingState, 0) == (int)RateState.ShowOnWorldMap && UserDataMgr.RateCanShow())
			{
				udm.SetInt(PrefsTypes.CurrentRatingState, (int)RateState.None);
				GetUIMgr().ShowUI("UIRatingPrompt1");
			}
		}

		/// <summary>
		/// Shows the subscription gate when the world map is up and the gate flag is set; if the map
		/// is not up, its next Show checks again.
		/// </summary>
		public void CheckShowRegistration()
		{
			if (!gameObject.activeSelf || GetUIMgr() == null)
			{
				return;
			}
			if (!IsGateHit())
			{
				return;
			}
			Util.Log("UIWorldMap::CheckShowRegistration gate hit");
			GetUIMgr().ShowUI("UIGateSubscription_Lantevia");
		}

		public void OnRun(int level)
		{
			if (!CanClickButtons() || GetGameStateMgr() == null)
			{
				return;
			}
			if (IsGateHit())
			{
				CheckShowRegistration();
				return;
			}
			// Leaving "mainmenu" hides the map.
			GameMgr.GetUDM().SetInt("RunCurrentLevel", level);
			GetGameStateMgr().SetState("prerun");
		}

		/// <summary>
		/// Opens UIKaijuSelect for fight node _DataFightNN: fight when the player level is reached,
		/// else fast unlock (if it has a cost) or locked. The level is saved as the one to load.
		/// </summary>
		public void OnFight(int level)
		{
			if (!CanClickButtons() || GetUIMgr() == null)
			{
				return;
			}
			if (IsGateHit())
			{
				CheckShowRegistration();
				return;
			}
			GameObject go = GSRobot.GetFightDataObject(level);
			if (go == null)
			{
				return;
			}
			DataRobotFight drf = go.GetComponent<DataRobotFight>();
			if (drf == null)
			{
				return;
			}

			KaijuSelectMode mode = KaijuSelectMode.fight;
			if (GameMgr.GetUDM().GetInt("PlayerLevel", 0) < drf.playerLevel)
			{
				mode = (fastUnlockCost > 0) ? KaijuSelectMode.fastUnlock : KaijuSelectMode.locked;
			}
			GameMgr.GetUDM().SetInt("RobotCurrentLevel", level);

			Hashtable param = new Hashtable();
			param.Add("mode", (int)mode);
			param.Add("datarobotfight", drf);
			param.Add("cost", fastUnlockCost);
			GetUIMgr().ShowUI("UIKaijuSelect", param);
		}

		public void OnSettings()
		{
			if (CanClickButtons() && GetUIMgr() != null)
			{
				GetUIMgr().ShowUI(StringConstants.StringUISettings);
			}
		}

		public void OnCheat()
		{
			if (CanClickButtons() && GetUIMgr() != null)
			{
				GetUIMgr().ShowUI("UICheat");
			}
		}

		// The back key (Escape in Unity) asks whether to quit the game.
		void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape) && GetUIMgr() != null)
			{
				GetUIMgr().ShowUI("UIQuitPrompt");
			}
		}

		// While the gate is hit, levels stay closed until the platform clears it (setAsSubscribed).
		public static bool IsGateHit()
		{
			return GameMgr.GetUDM().GetInt("LanteviaRegGateHit", 0) == 1;
		}
	}
}
