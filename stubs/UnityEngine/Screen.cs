// Stands in for Unity's UnityEngine.Screen: a fixed 960x640 screen.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width
		{
			get { return 960; }
		}

		public static int height
		{
			get { return 640; }
		}
	}
}
