using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Shows the goals of the current level (AchievementMgr.GetDebugString) on the UILabel on the
	/// same object while the goals debug is on; empty while it is off.
	/// </summary>
	public class GoalsDebugUpdater : ALTBehaviour
	{
		UILabel label;

		void Start()
		{
			label = gameObject.GetComponent<UILabel>();
		}

		void Update()
		{
			if (!label || GetAchievementMgr() == null)
				return;
			label.text = GetAchievementMgr().GetDebugString();
		}
	}
}
