using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// One step of an attack: the owner plays anim and clip, and after time seconds the step
	/// lands on the attack's target (damage, heal, effect over time).
	/// </summary>
	public class AttackStep : ALTBehaviour
	{
		public RobotAnimType anim;
		public AudioClip clip;
		public float time = 0.5f;
		public int damage;
		public int heal;
		public string effectName = string.Empty;
	}
}
