/*
 * Describes a timed effect: its duration, flat damage and heal, damage and cooldown multipliers,
 * and whether a hit ends it. The copy constructor copies every field from another instance, and
 * Reset restores the initial values.
 */
using UnityEngine;

namespace LORVINEX {
	[System.Serializable]
	public class InfoEffectOverTime
	{
		public string name = string.Empty;
		public string gameObjectName = string.Empty;
		public float duration = 10f;
		public float addDamage = 0f;
		public float addHeal = 0f;
		/// <summary>
		/// Range limits only the inspector slider to 0 through 2, so code can still set other
		/// values.
		/// </summary>
		[Range(0f, 2f)]
		public float multDamage = 1f;
		public float multCDSpeed = 1f;
		public bool disableOnHit = false;

		public InfoEffectOverTime(InfoEffectOverTime src)
		{
			name = string.Copy(src.name);
			gameObjectName = string.Copy(src.gameObjectName);
			duration = src.duration;
			addDamage = src.addDamage;
			addHeal = src.addHeal;
			multDamage = src.multDamage;
			multCDSpeed = src.multCDSpeed;
			disableOnHit = src.disableOnHit;
		}

		public void Reset()
		{
			name = string.Empty;
			gameObjectName = string.Empty;
			duration = 10f;
			addDamage = 0f;
			addHeal = 0f;
			multCDSpeed = 1f;
			multDamage = 1f;
			disableOnHit = false;
		}
	}    

}
