// Stands in for Unity's UnityEngine.QualitySettings: keeps the chosen level.
namespace UnityEngine
{
	public static class QualitySettings
	{
		private static int level;

		public static void SetQualityLevel(int index)
		{
			level = index;
			Debug.Log("QualitySettings level " + level);
		}
	}
}
