/*
 * Serializable record pairing a damage amount with a min and max float range.
 */
using UnityEngine;

namespace LORVINEX
{
	#region InfoDamageRange
	[System.Serializable]
	public class InfoDamageRange
	{
		public int damage;
		public float min;
		public float max;
	}
	#endregion
}
