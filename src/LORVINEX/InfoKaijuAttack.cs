using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// One attack of a kaiju: the name of a DataRobotAttack under _DataRobot, per-hit damage for this
	/// kaiju and a sound replacing the attack's own.
	/// </summary>
	[System.Serializable]
	public class InfoKaijuAttack
	{
		public string attackName = string.Empty;
		// Entry i gives the damage of hit i (the last entry for later hits); empty = the steps' damage.
		public InfoDamageRange[] mult = new InfoDamageRange[0];
		public AudioClip clipAttackOverride;
	}
}
