using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Holds one effect over time (child of _DataRobot); DataRobotMode registers it by info.name.
	/// </summary>
	public class DataEffectOverTime : ALTBehaviour
	{
		public InfoEffectOverTime info;
	}
}
