using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Holds the run enemy definitions, read by GenerateEnemy and Enemy through GameMgr.
	/// </summary>
	public class DataEnemy : ALTBehaviour
	{
		public InfoEnemy[] infos;
	}
}
