using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// One kaiju fight (_DataFightNN). Its DataKaijuAttack children are the kaiju's attacks.
	/// </summary>
	public class DataRobotFight : ALTBehaviour
	{
		public InfoRobotFight info = new InfoRobotFight();
		public string kaijuName = string.Empty;
		public string theme = string.Empty;
		public int playerLevel;

		// Comics index shown before the fight, after a win and after a loss; 0 = none.
		public int comicsIntro;
		public int comicsWin;
		public int comicsLose;

		// Attacks forced on the player (no loadout) when not empty.
		public string[] fixedPlayerAttacksName = new string[0];
		// DataRobotAttack child of _DataRobot given to the player on the first win.
		public string rewardCardName = string.Empty;

		public string spriteBig = string.Empty;
		public string spriteChibi = string.Empty;
		public string kaijuTitleCard = string.Empty;
		public AudioClip clipTitleCard;
	}
}
