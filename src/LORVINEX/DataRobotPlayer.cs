namespace LORVINEX
{
	/// <summary>
	/// Player robot stats: HP = baseHP + hpModifier * (level - 1) + bonusHP.
	/// </summary>
	[System.Serializable]
	public class DataRobotPlayer
	{
		public int baseHP = 100;
		public int hpModifier = 10;
		public int bonusHP;
	}
}
