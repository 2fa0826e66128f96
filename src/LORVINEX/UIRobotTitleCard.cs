using UnityEngine;
using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// Kaiju title card shown while a fight is generated: the kaiju's name, description and
	/// portrait. Once generation has finished, its continue hides it and posts UIComicsClicked,
	/// which GSRobot's Generate state waits for.
	/// </summary>
	public class UIRobotTitleCard : UIBase
	{
		public UILabel kaijuName;
		public UILabel kaijuDesc;
		public UISprite kaijuSprite;

		private bool isGenerateFinished;

		void OnEnable()
		{
			if (GetNotifyMgr() != null)
			{
				GetNotifyMgr().AddListener(NotifyType.RobotGenerateFinished, OnGenerateFinished);
			}
		}

		void OnDisable()
		{
			if (GetNotifyMgr() != null)
			{
				GetNotifyMgr().RemoveListener(NotifyType.RobotGenerateFinished, OnGenerateFinished);
			}
		}

		public override void Show(Hashtable param)
		{
			base.Show(param);
			isGenerateFinished = false;
			if (param == null)
			{
				return;
			}
			if (kaijuName != null && param.ContainsKey("kaijuname"))
			{
				kaijuName.text = (string)param["kaijuname"];
			}
			if (kaijuDesc != null && param.ContainsKey("kaijudesc"))
			{
				kaijuDesc.text = (string)param["kaijudesc"];
			}
			if (kaijuSprite != null && param.ContainsKey("kaijusprite"))
			{
				kaijuSprite.spriteName = (string)param["kaijusprite"];
			}
		}

		public void OnGenerateFinished(Notify n)
		{
			isGenerateFinished = true;
		}

		public void OnContinue()
		{
			// Taps are ignored until the fight is generated.
			if (!isGenerateFinished || !CanClickButtons() || GetNotifyMgr() == null)
			{
				return;
			}
			Hide();
			GetNotifyMgr().PostNotify(NotifyType.UIComicsClicked, this);
		}
	}
}
