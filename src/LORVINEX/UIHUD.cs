using UnityEngine;
using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// The run's HUD: its labels read the saved run values; its pause button pauses the run. It shows
	/// what the run tells it: floating texts, the section's tutorial text, the power-up with its time
	/// left and the goal just met.
	/// </summary>
	public class UIHUD : UIBase
	{
		public HUDText hudText;
		public UILabel tutorialLabel;
		public UILabel powerUpLabel;
		public UILabel goalLabel;

		private string powerUpName = string.Empty;
		private float powerUpTime = 0.0f;

		void OnEnable()
		{
			NotifyMgr nMgr = GetNotifyMgr();
			if (nMgr != null)
			{
				nMgr.AddListener(NotifyType.HUDTextMsg, new NotifyMgr.NotifyDelegate(OnHUDText));
				nMgr.AddListener(NotifyType.RunTutorialText, new NotifyMgr.NotifyDelegate(OnRunTutorialText));
				nMgr.AddListener(NotifyType.PowerUpChanged, new NotifyMgr.NotifyDelegate(OnPowerUpChanged));
				nMgr.AddListener(NotifyType.AchievementComplete, new NotifyMgr.NotifyDelegate(OnAchievementComplete));
			}
		}

		void OnDisable()
		{
			NotifyMgr nMgr = GetNotifyMgr();
			if (nMgr != null)
			{
				nMgr.RemoveListener(NotifyType.HUDTextMsg, new NotifyMgr.NotifyDelegate(OnHUDText));
				nMgr.RemoveListener(NotifyType.RunTutorialText, new NotifyMgr.NotifyDelegate(OnRunTutorialText));
				nMgr.RemoveListener(NotifyType.PowerUpChanged, new NotifyMgr.NotifyDelegate(OnPowerUpChanged));
				nMgr.RemoveListener(NotifyType.AchievementComplete, new NotifyMgr.NotifyDelegate(OnAchievementComplete));
			}
		}

		// Each run (and each go after a revive) starts without the texts shown before.
		public override void Show(Hashtable param)
		{
			base.Show(param);
			tutorialLabel.text = string.Empty;
			powerUpLabel.text = string.Empty;
			goalLabel.text = string.Empty;
			powerUpName = string.Empty;
		}

		void Update()
		{
			if (powerUpName == string.Empty)
			{
				return;
			}
			powerUpTime -= Time.deltaTime;
			if (powerUpTime < 0.0f)
			{
				powerUpTime = 0.0f;
			}
			powerUpLabel.text = Util.GetLoc(powerUpName) + " " + Mathf.CeilToInt(powerUpTime) + "s";
		}

		public void OnPause()
		{
			UIMgr uiMgr = GetUIMgr();
			// A second pause would stack a second PauseGame.
			if (uiMgr == null || uiMgr.IsUIActive("UIPause"))
			{
				return;
			}
			uiMgr.ShowUI("UIPause");
			GetNotifyMgr().PostNotify(NotifyType.PauseGame, this);
		}

		public void OnHUDText(Notify n)
		{
			if (n == null || n.data == null || !n.data.ContainsKey("message"))
			{
				return;
			}
			hudText.Add((string)n.data["message"], Color.white, 1f);
		}

		// An empty name clears the text.
		public void OnRunTutorialText(Notify n)
		{
			if (n == null || n.data == null || !n.data.ContainsKey("name"))
			{
				return;
			}
			string name = (string)n.data["name"];
			tutorialLabel.text = string.IsNullOrEmpty(name) ? string.Empty : Util.GetLoc(name);
		}

		// An empty name is the power-up's end.
		public void OnPowerUpChanged(Notify n)
		{
			if (n == null || n.data == null || !n.data.ContainsKey("name"))
			{
				return;
			}
			powerUpName = (string)n.data["name"];
			powerUpTime = (float)n.data["duration"];
			powerUpLabel.text = string.Empty;
		}

		public void OnAchievementComplete(Notify n)
		{
			if (n == null || n.data == null || !n.data.ContainsKey("description"))
			{
				return;
			}
			goalLabel.text = (string)n.data["description"];
		}
	}
}
