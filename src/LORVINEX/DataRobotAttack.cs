/*
 * On Awake, fills the attack's steps from the AttackStep components on this object's children.
 */
using UnityEngine;

namespace LORVINEX
{
	public class DataRobotAttack : ALTBehaviour
	{
		public InfoRobotAttack info;

		void Awake()
		{
			info.attackSteps = GetComponentsInChildren<AttackStep>();
		}
	}
}
