using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Kaiju data of one fight: music, hit points and the localization terms of its name and text.
	/// </summary>
	[System.Serializable]
	public class InfoRobotFight
	{
		public AudioClip bgMusic;
		public int baseHP = 100;
		public string nameLocalized = string.Empty;
		public string descLocalized = string.Empty;
	}
}
