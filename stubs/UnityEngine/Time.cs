// Stands in for Unity's UnityEngine.Time: frame time, advanced by EngineHost.Step.
namespace UnityEngine
{
	public static class Time
	{
		/// <summary>
		/// Frames here last a fixed 1/30 s; Unity's vary.
		/// </summary>
		internal const float FrameLength = 1f / 30f;
		private static float scale = 1f;

		public static float deltaTime { get; internal set; }

		public static float unscaledDeltaTime { get; internal set; }

		public static float time { get; internal set; }

		public static float realtimeSinceStartup { get; internal set; }

		public static int frameCount { get; internal set; }

		public static float timeScale
		{
			get { return scale; }
			set { scale = value; }
		}
	}
}
