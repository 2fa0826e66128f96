namespace LORVINEX
{
	/// <summary>
	/// A prize the platform server can hand out, by its code. icon is the picture's path under
	/// Application.persistentDataPath, where the platform downloads prize pictures.
	/// </summary>
	[System.Serializable]
	public class InfoPrize
	{
		public string code;
		public string name;
		public string icon;
	}
}
