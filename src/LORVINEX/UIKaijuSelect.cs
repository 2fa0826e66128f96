using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace LORVINEX
{
	public class UIKaijuSelect : UIBase
	{
		public GameObject 	lockedButton;
		public GameObject 	fightButton;
		public GameObject 	fastUnlockButton;
		public GameObject 	lockedGroup;
		public GameObject 	unlockedGroup;
		public UILabel 		kaijuName;
		public UILabel 		kaijuLevel;
		public UILabel 		lockedMessageLevel;
		public UISprite		kaijuSprite;
		public UIGrid 		locksGrid;
		public UIOnOff 		keyObject;

		private int 		fastUnlockCost;
		private GameObject 	currentActiveButton;

		public UIKaijuSelect():
			base()
		{}

		/// <summary>
		/// Mode 0 shows the locked view with key progress, 1 the fight button, and 2 fast unlock
		/// with a cost. Missing "mode" or "datarobotfight" leaves the screen as base.Show left it.
		/// </summary>
		public override void Show (Hashtable param)
		{
			base.Show (param);

			//Process the proper parameters
			if(!param.Contains("mode") || !param.Contains("datarobotfight")) return;

			int mode = (int)param["mode"];
			DataRobotFight drf = (DataRobotFight)param["datarobotfight"];

			//Sanity check on the data presented to us
			if(drf == null || drf.info == null) return;

			//Set the sprites and text
			if(kaijuSprite != null && !String.IsNullOrEmpty(drf.spriteBig))
			{
				kaijuSprite.spriteName = drf.spriteBig;
			}

			kaijuName.text = Util.GetLoc(drf.info.nameLocalized);
			kaijuLevel.text = Util.GetLocReplace("Generic/Player_Level", drf.playerLevel.ToString());
			lockedMessageLevel.text = "Run to reach level " + drf.playerLevel.ToString();;

			//Ensure that either the locked button or the unlocked button is enabled
			if(lockedButton != null)
			{
				NGUITools.SetActive(lockedButton, false);
			}

			if(fightButton != null)
			{
				NGUITools.SetActive(fightButton, false);
			}

			if(fastUnlockButton != null)
			{
				NGUITools.SetActive(fastUnlockButton, false);
			}

			//Adjust the mode
			if(mode == (int)KaijuSelectMode.locked)
			{
				SwitchButton(lockedButton);

				NGUITools.SetActive(lockedGroup, true);
				NGUITools.SetActive(unlockedGroup, false);

				FillUpLocks(drf);
			}
			else if(mode == (int)KaijuSelectMode.fight)
			{
				SwitchButton(fightButton);

				NGUITools.SetActive(lockedGroup, false);
				NGUITools.SetActive(unlockedGroup, true);
			}
			else if(mode == (int)KaijuSelectMode.fastUnlock)
			{
				SwitchButton(fastUnlockButton);

				//Set the cost
				if(param.Contains("cost"))
				{
					fastUnlockCost = (int)param["cost"];
				}
			}
		}

		/// <summary>
		/// Fills the grid with one lock per level between the previous fight and this one, turning
		/// on those already reached. With fights at levels 4 and 9 and this being the second:
		/// prevLevel 5, nextLevel 9, keysNeeded 4. At player level 7, keyHave is 4 - (9 - 7) = 2,
		/// so two of four locks are on. If the fight is not in the list, nextLevel stays 0.
		/// </summary>
		private void FillUpLocks(DataRobotFight drf)
		{
			//Sanity checks
			if(drf == null) return;
			if(keyObject == null) return;
			if(locksGrid == null) return;
			if(locksGrid.gameObject == null) return;
			
			//Acquire the default sprite (just use the sprite from the on). The key object may not be active.
			UIWidget uiForSizing = keyObject.GetComponent<UIWidget>();
			if(uiForSizing == null) return;

			//Get a list of robot fights for calculation purposes
			DataRobotFight[] fights = GSRobot.GetFights();
			if(fights == null) return;
			
			//Clear the grid of random objects
			Util.DeleteAllChildren(locksGrid.gameObject, string.Empty);
			locksGrid.Reposition();
			// The extra 2 px leaves a gap between lock cells.
			locksGrid.cellWidth = uiForSizing.width + 2;
			locksGrid.cellHeight = uiForSizing.height;
			
			//Get the total player level, the next level and the previous level
			int playerLevel = GameMgr.GetUDM().GetInt("PlayerLevel", 0);
			int prevLevel = 0;
			int nextLevel = 0;

			foreach(DataRobotFight robotFight in fights)
			{
				if(robotFight == drf)
				{
					nextLevel = robotFight.playerLevel;
					break;
				}
				
				prevLevel = robotFight.playerLevel + 1;
			}
			
			int keysNeeded = nextLevel - prevLevel;
			int keyHave = keysNeeded - (nextLevel - playerLevel);

			Util.Log("playerLevel = " + playerLevel);
			Util.Log("nextLevel = " + nextLevel);
			Util.Log("prevLevel = " + prevLevel);

			Util.Log("keysNeeded=" + keysNeeded + " keysHave=" + keyHave);

			//Check for (goofy) error conditions
			if(keysNeeded < keyHave)
			{
				Util.LogError("WTF happened there. keysNeeded=" + keysNeeded + " keysHave=" + keyHave);

				return;
			}

			//Create game objects
			List<GameObject> keys = new List<GameObject>();
			
			// A negative keyHave (player below prevLevel) leaves every lock off.
			for(int i = 0; i < keysNeeded; i++)
			{
				GameObject newKey = (GameObject)Instantiate(keyObject.gameObject);
				newKey.transform.parent = locksGrid.transform;
				newKey.SetActive(true);

				//Add it to the list
				keys.Add(newKey);
			}
			
			//Must re-evaluate after setting the parent
			locksGrid.Invoke("Reposition", 0.016666668f);
			
			//Adjust the lock sprites for unlocking
			for(int i = 0; i < keyHave; i++)
			{
				GameObject newKey = keys[i];
				if(newKey == null) continue;
				
				UIOnOff uiOnOff = newKey.GetComponent<UIOnOff>();
				if(uiOnOff == null) continue;
				
				uiOnOff.Set(true);
			}
		}
		
		public void OnFightBtn()
		{
			//Sanity check
			if(GetGameStateMgr() == null || GetUIMgr() == null) return;
			
			//Advance the game state and turn off this UI
			GetGameStateMgr().SetState("prerobot");
			GetUIMgr().HideUI(gameObject.name);
		}

		/// <summary>
		/// When UseCoins fails, the coin store opens and nothing else changes. On success the
		/// screen goes straight to prerobot.
		/// </summary>
		public void OnFastUnlock()
		{
			UserDataMgr userDataMgr = GetUserDataMgr();
			if(userDataMgr == null) return;

			//Check if we have enough to spend on the item
			if(!userDataMgr.UseCoins(fastUnlockCost))
			{
				Util.Log("Revive failed, not enough coins");
				
				UIMgr uiMgr = GetUIMgr();
				
				if(uiMgr != null)
				{
					uiMgr.ShowUI("UIStoreCoins");
				}
				
				return;
			}

			//Process it directly since there is no effect in the robot rounds
			NGUITools.SetActive(fastUnlockButton, false);
            NGUITools.SetActive(fightButton, false);
			
			//Advance the game state
			GetGameStateMgr().SetState("prerobot");
			
			//Turn off the UI
			GetUIMgr().HideUI(gameObject.name);
		}

		/// <summary>
		/// Keeps exactly one of the mode buttons active, turning off the previous one.
		/// </summary>
		private void SwitchButton(GameObject btn)
		{
			//Sanity check
			if(btn == null) return;

			//Turn off the current one
			if(currentActiveButton != null)
			{
				NGUITools.SetActive(currentActiveButton, false);
			}

			//Turn on the one we want and assign it
			currentActiveButton = btn;
			NGUITools.SetActive(btn, true);
		}
	}
}
