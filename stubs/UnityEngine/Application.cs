// Stands in for Unity's UnityEngine.Application: URLs and quitting are printed, scenes come from EngineHost.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		// The app's storage: a folder beside the prefs file.
		public static string persistentDataPath
		{
			get { return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(PlayerPrefs.path)), "persistent"); }
		}

		public static void OpenURL(string url)
		{
			Console.Out.WriteLine("OpenURL: " + url);
		}

		public static void Quit()
		{
			Console.Out.WriteLine("Application.Quit");
			EngineHost.QuitRequested = true;
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation();
			if (!EngineHost.scenes.TryGetValue(levelName, out op.build))
			{
				Debug.LogError("Level '" + levelName + "' (-1) couldn't be loaded because it has not been added to the build settings.");
			}
			EngineHost.loads.Add(op);
			return op;
		}
	}
}
