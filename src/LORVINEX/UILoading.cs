/*
 * A loading overlay that listens for UIShowFinished and hides itself once the notification names
 * UIMainMenu; it ignores other names.
 */
using UnityEngine;

namespace LORVINEX
{
	public class UILoading : UIBase
	{
		public UILoading():
			base()
		{}

		void OnEnable()
		{
			if(GetNotifyMgr() != null)
			{
				GetNotifyMgr().AddListener(NotifyType.UIShowFinished, new NotifyMgr.NotifyDelegate(OnUIShowFinished));
			}
		}

		void OnDisable()
		{
			if(GetNotifyMgr() != null)
			{
				GetNotifyMgr().RemoveListener(NotifyType.UIShowFinished, new NotifyMgr.NotifyDelegate(OnUIShowFinished));
			}
		}

		private void OnUIShowFinished(Notify n)
		{
			if(n == null) return;
			if(n.data == null) return;

			if(n.data.ContainsKey("name"))
			{
				string name = (string)n.data["name"];
				
				// The match is exact and case-sensitive.
				if(name == "UIMainMenu")
				{
					Hide();
				}
			}
		}
	}
}
