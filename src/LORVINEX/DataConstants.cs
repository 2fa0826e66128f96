/*
 * Holds game-wide tuning values in a ScriptableObject asset: starting currency, revive costs,
 * bonus and reward amounts, difficulty multipliers for running and vehicle play, coin pickup sound
 * settings, and prize data.
 */
using UnityEngine;

namespace LORVINEX
{
	public class DataConstants : ScriptableObject
	{
		public int startingCoins = 0;
		public int startingGems = 0;

		public AudioClip coinCollect;

		// Set in inspector
		public int reviveCostCoins = 500;
		public int reviveCostGems = 500;
		public int coinGroupCompleteBonus = 20;
		public int levelUpRewardMult = 200;

		public float diffRunEnemy = 1f;
		public float diffRunPit = 1f;
		public float diffRunHazard = 1f;
		public float diffVehEnemy = 1f;
		public float diffVehWall = 1f;
		public float diffVehHazard = 1f;

		public float robotCelebrateDelay = 4f;
		public string nameRobot = "ROBO-V";

		public float coinCollectPitchDelta = 0.1f;
		public float coinCollectPitchMax = 2f;
		public int coinCollectSourceCount = 5;

		// Prizes
		public PrizeData fbConnect = new PrizeData();
		public PrizeData[] prizes = new PrizeData[8];
	}
}
