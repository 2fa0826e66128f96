using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// One robot attack card. What it does is its attack steps (AttackStep children of its
	/// DataRobotAttack); the player's ownership is kept in saved data under name + "Owned".
	/// </summary>
	[System.Serializable]
	public class InfoRobotAttack
	{
		public string name = string.Empty;
		public string nameLocalized = string.Empty;
		public string code = string.Empty;
		public string icon = string.Empty;
		public RobotAttackColor color;
		public bool targetSelf;
		public bool interrupt;
		// Seconds before the attack can be used again.
		public float cooldown = 5.0f;
		public AttackStep[] attackSteps;

		public bool IsOwnedByPlayer()
		{
			return GameMgr.GetUDM().GetBool(name + "Owned", false);
		}

		public void SetOwnedByPlayer(bool owned)
		{
			GameMgr.GetUDM().SetBool(name + "Owned", owned);
		}

		public string GetColorString()
		{
			return color.ToString();
		}
	}
}
