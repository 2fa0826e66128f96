using UnityEngine;
using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// Result screen of a kaiju fight: children WinGroup/LoseGroup by result, and RewardCard with
	/// the card won (param "rewardcard"). Continue hands control back to GSRobot, which hides it.
	/// </summary>
	public class UIRobotSummary : UIBase
	{
		public UICardDisplay rewardCard = new UICardDisplay();

		public override void Show(Hashtable param)
		{
			base.Show(param);
			if (param == null)
			{
				return;
			}
			bool isWin = param.ContainsKey("iswin") && (bool)param["iswin"];
			InfoRobotAttack reward = null;
			if (param.ContainsKey("rewardcard"))
			{
				reward = (InfoRobotAttack)param["rewardcard"];
			}

			SetGroup("WinGroup", isWin);
			SetGroup("LoseGroup", !isWin);
			SetGroup("RewardCard", reward != null);
			if (reward != null && rewardCard != null)
			{
				rewardCard.Fill(reward);
			}
		}

		public void OnContinue()
		{
			if (!CanClickButtons() || GetNotifyMgr() == null)
			{
				return;
			}
			GetNotifyMgr().PostNotify(NotifyType.UIRobotSummaryClicked, this);
		}

		private void SetGroup(string name, bool active)
		{
			GameObject go = Util.Find(gameObject, name);
			if (go != null)
			{
				NGUITools.SetActive(go, active);
			}
		}
	}
}
