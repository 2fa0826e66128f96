using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Added to a fighter while one of its attacks runs; the attack's coroutine runs on it, so
	/// removing the component stops the attack.
	/// </summary>
	public class RobotAttackBehaviour : ALTBehaviour
	{
		public InfoRobotAttack infoAttack;
	}
}
