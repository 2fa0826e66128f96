/*
 * Revive offer with a countdown bar during which the player can pay gems or coins to revive. Show
 * resets the bar and computes the cost. OnRevive spends the cost and posts PlayerRevive with both
 * amounts and the current state name. The bar pauses while the coin store or the not-enough dialog
 * is up, and resumes when the screen regains focus or when UIPopUpCoinsDeath finishes hiding.
 */
using UnityEngine;
using System.Collections;

namespace LORVINEX
{
	public class UIRevive : UIBase
	{
		public UILabel costLabel;
		public string notEnoughGemsTitle = "Warning";
		public string notEnoughGemsText = "Not enough gems";

		private bool isPaused;
		private int costCoins;
		private int costGems;
		private UIReviveProgress progbar;
		
		void OnEnable()
		{
			NotifyMgr notifyMgr = GetNotifyMgr();
			if(notifyMgr == null)
			{
				return;
			}
			// Listens only while enabled, so hide events from other screens reach it only while it
			// is active.
			notifyMgr.AddListener(NotifyType.UIHideFinished, OnNotifyUIHideFinished);
		}
		
		void OnDisable()
		{
			NotifyMgr notifyMgr = GetNotifyMgr();
			if(notifyMgr == null)
			{
				return;
			}
			notifyMgr.RemoveListener(NotifyType.UIHideFinished, OnNotifyUIHideFinished);
		}

		public override void Show(Hashtable param)
		{
			base.Show(param);
			
			GameObject go = Util.Find(gameObject, "ReviveProgressBar");
			if(go)
			{
				progbar = go.GetComponent<UIReviveProgress>();
			}
			// progbar is looked up again on each show from the child named ReviveProgressBar.
			progbar.ResetValue();
			progbar.Unpause();

			DataConstants constants = GameMgr.Instance.GetDataConstants();
			if(constants != null)
			{
				costCoins = constants.reviveCostCoins;
				costGems = constants.reviveCostGems;
				if(costGems > 0)
				{
					// The gem cost grows by 2 for each earlier revive this run. The stored count
					// defaults to 1, so base 5 with a count of 3 costs 5 + 2*2 = 9.
					int revCount = GameMgr.GetUDM().GetInt("ReviveCountThisRun", 1) - 1;
					
					costGems = costGems + 2*revCount;
				}
			}
			
			if(costLabel != null)
			{
				// Gems take priority over coins; if both costs are zero, the label keeps its
				// previous text.
				if(costGems > 0)
				{
					costLabel.text = costGems.ToString() + "(g)";
				}
				else if(costCoins > 0)
				{
					costLabel.text = costCoins.ToString() + "(c)";
				}
			}
		}

		protected override void OnGainFocus()
		{
			if(progbar == null)
			{
				return;
			}
			if(progbar.IsPaused())
			{
				progbar.Unpause();
			}
		}

		public override void OnCoinsStore()
		{
			UIMgr uiMgr = GetUIMgr();
			if(uiMgr != null)
			{
				if(progbar)
				{
					progbar.Pause();
				}
				isPaused = true;
				uiMgr.ShowUI("UIStoreCoins");
			}
		}
		
		public void OnRevive()
		{
			Util.Log(GetType().Name + "::" + System.Reflection.MethodBase.GetCurrentMethod().Name);
			
			if(!CanClickButtons())
			{
				return;
			}
			
			DataConstants constants = GameMgr.Instance.GetDataConstants();
			if(!constants)
			{
				Util.Log("Revive failed, constants does not exist");
				return;
			}
			
			UserDataMgr udm = GetUserDataMgr();
			if(udm == null)
			{
				return;
			}
			bool result = false;
			
			// Charges the same currency the label showed. If both costs are zero, result stays
			// false and the revive fails as if funds were short.
			if(costGems > 0)
			{
				result = udm.UseGems(costGems);
			}
			else if(costCoins > 0)
			{
				result = udm.UseCoins(costCoins);
			}

			if(!result)
			{
				Util.Log("Revive failed, not enough coins");
				if(progbar)
				{
					progbar.Pause();
				}
				// Pausing keeps the countdown from expiring behind the dialog.
				isPaused = true;
				GetUIMgr().ShowOKDialog(notEnoughGemsTitle, notEnoughGemsText, null);
				return;
			}
			
			Util.Log("Revive");

			if(progbar)
			{
				progbar.ResetValue();
			}

			NotifyMgr notifyMgr = GetNotifyMgr();
			if(notifyMgr != null)
			{
				Hashtable param = new Hashtable();
				// Both costs are sent, including the one that was not charged.
				param.Add("coins", costCoins);
				param.Add("gems", costGems);
				GameStateMgr state = GetGameStateMgr();
				if(state != null)
				{
					param.Add("state", state.GetCurrentStateName());
				}
				notifyMgr.PostNotify(NotifyType.PlayerRevive, this, param);
			}
			
			Hide();
		}
		
		public void OnSkip()
		{
			if(progbar)
			{
				// Setting duration to zero makes the bar post UIReviveExpired on its next unpaused
				// Update.
				progbar.ForceDone();
			}
		}
		
		void Update() {}

		void OnNotifyUIHideFinished(Notify n)
		{
			if(n == null)
			{
				return;
			}
			if(n.data == null)
			{
				return;
			}
			if(!n.data.ContainsKey("name"))
			{
				return;
			}
			string uiname = (string)n.data["name"];
			// Only the hide of UIPopUpCoinsDeath resumes the bar; hides of other screens are
			// ignored.
			if(uiname == "UIPopUpCoinsDeath")
			{
				isPaused = false;
				GameObject go = Util.Find(gameObject, "ReviveProgressBar");
				if(go == null)
				{
					return;
				}
				UIReviveProgress prog = go.GetComponent<UIReviveProgress>();
				if(!prog)
				{
					return;
				}
				prog.Unpause();
			}
		}
	}
}
