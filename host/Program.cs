// The start: does the Unity player's part. Builds the scene, then runs frames and reads the player's
// commands, one a line, from standard input.
using System;
using UnityEngine;

namespace LORVINEX.Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string prefs = "playerprefs.txt";
			string server = "http://127.0.0.1:8089";
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--prefs")
				{
					prefs = args[++i];
				}
				else if (args[i] == "--server")
				{
					server = args[++i];
				}
			}

			World.Build(prefs, server);
			Commands commands = new Commands(Console.Out);
			string line;
			while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
			{
				if (!commands.Run(line))
				{
					break;
				}
			}
			PlayerPrefs.Save();
			return 0;
		}
	}
}
