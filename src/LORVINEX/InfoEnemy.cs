using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// One run enemy: its prefab, where and when it may spawn and the prize it pays when killed.
	/// </summary>
	[System.Serializable]
	public class InfoEnemy
	{
		public enum Type
		{
			Ground,
			Air,
		}

		public Type type = Type.Ground;
		public GameObject obj;
		public bool use = true;

		// Empty means every theme
		public string[] themes;
		public int playerLevel = 0;
		public int minDistance = 0;
		public bool canJumpOver = true;
		public PrizeData prize = new PrizeData();
	}
}
