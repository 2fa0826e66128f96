/*
 * Runs the main menu. On Start it either begins the free-load code check for promo builds or
 * simply reveals the start button. Menu buttons open other UIs or advance the game state, each
 * gated by CanClickButtons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LORVINEX
{
	public class UIMainMenu : UIBase
	{
		public UIButton startButton;
		public GameObject startButtonGroup;
		
		public UIMainMenu ():
			base()
		{}
		
		// UNITY METHODS
		override public void Start()
		{
			if(TorrobexPlatformMgr.Instance.getPromoCode)
			{
					// The code check and the pre-run user update both run only when the stored
					// calls flag is the string "true"; the update sends the stored UserMIN, which
					// is empty if unset.
					if (PlayerPrefs.GetString("LanteviaCallsEnabled") == "true")
					{
						StartCoroutine("CheckFreeLoad");

						if(PlayerPrefs.GetString("LanteviaSubscribedState") == "subscribed")
						{
							string msisdn = GameMgr.GetUDM().GetString("UserMIN", string.Empty);
							TorrobexPlatformMgr.Instance.apiUpdateUserBeforeRun(msisdn);
						}
					}
			}
			else
			{
				NGUITools.SetActive(startButtonGroup, true);
				startButton.isEnabled = true;
			}
		}

        IEnumerator CheckFreeLoad()
        {
            if(PlayerPrefs.GetString("FreeLoadClaimed", "false") == "false") {
            // The "<CODE>" default means no code is stored yet, so a code is requested and polled
            // every 3 s until no requests remain pending.
            if(PlayerPrefs.GetString("FreeLoadCode", "<CODE>") == "<CODE>") 
            {
				TorrobexPlatformMgr apm = TorrobexPlatformMgr.Instance;
				
                if(PlayerPrefs.GetString("FreeLoadCode", "<CODE>") == "<CODE>")
                {
                    apm.apiGetCode();
                    while(apm.hasPendingRequests())
                    {
                        yield return new WaitForSeconds(3f);
                    }
                }
				
				// On failure, the dismissable connect-fail UI appears and the start button is
				// re-enabled, so the player can still continue.
				bool acquireCode = apm.callSucceded();
				if(!acquireCode)
				{
					GameMgr.Instance.GetUIMgr().ShowUI("UIConnectFailDismissable");	
					NGUITools.SetActive(startButtonGroup, true);
					startButton.isEnabled = true;
						
					yield break;
				}

				
            }
				// Reached once a code is already stored or has just been acquired.
				GetUIMgr().ShowUI("UIFreeLoadVerification_Lantevia");
		    }
			else
			{
				NGUITools.SetActive(startButtonGroup, true);
				startButton.isEnabled = true;
			}
        }

		public override void OnTorrobexBar()
		{
			if (!CanClickButtons())
            {
                return;
            }

			GetUIMgr().ShowUI("UIStoreChar");
		}
		
		public void OnStartMPGame()
		{
            if (!CanClickButtons())
            {
                return;
            }
            GetUIMgr().ShowUI("UIEpSelect");	
		}

		public void OnStartGame()
        {
            if (!CanClickButtons())
            {
                return;
            }

			//Sanity check
			if(GetGameStateMgr() == null) return;

            OnCancel();

			//Advance the game state to start a sandbox level
			if(GameMgr.GetUDM().GetInt("RobotFinishedLevel", -1) < 0)
			{
				GetGameStateMgr().SetState("prerobot");
			}
			else
			{
				GetGameStateMgr().SetState("mainmenu");
			}
		}

		public override void OnFinishedHide()
		{
			base.OnFinishedHide ();
		}
	}
}
