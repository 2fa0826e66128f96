/*
 * Describes procedural sections for a plane: parts with a length, a spacing range, and either
 * automatic difficulty or manual obstacle names. An index-checked lookup reads the parts.
 */
using UnityEngine;

namespace LORVINEX
{
	#region InfoProcPart
	[System.Serializable]
	public class InfoProcPart
	{
		public int length;
		public MinMaxF space = new MinMaxF(20, 100);
		public bool auto;

		[Header("Auto Settings")]
		public MinMaxF diffMinMax = new MinMaxF(0, 1);

		[Tooltip("Difficulty will increase with distance. Ex: diffIncDist = 100, difficulty will add +1 for both min and max every 100m")]
		public int diffIncDist;

		[Header("Manual Settings")]
		public bool random = true;

		[Multiline(6)] public string obstacleNames;
	}
	#endregion

	public class DataProcSections : ALTBehaviour
	{
		public RunnerPlane plane;
		public AudioClip bgMusic;
		public InfoProcPart[] parts;

		[Tooltip("Prefs name that tells if this sections data will be ignored")]
		public string prefsIgnoreFlag = string.Empty;

		public int minPowerUpSpace = 150;
		public int minHazardSpace = 150;

		#region Accessor Functions
		/// <summary>
		/// Returns null instead of throwing when the index is below zero or at or past the array
		/// length; for example, index 3 on three parts returns null.
		/// </summary>
		public InfoProcPart GetPart(int index)
		{
			if (index < 0)
				return null;

			if (index >= parts.Length)
				return null;

			return parts[index];
		}
		#endregion
	}
}
