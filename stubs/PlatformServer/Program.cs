// Stand-in for the game's platform server as a program: serves on 127.0.0.1 until it is ended.
using System;
using System.Threading;

namespace PlatformServer
{
	public static class Program
	{
		/// <summary>
		/// --port N (default 8089); --prize CODE (repeatable, a code of the game's prize data)
		/// stocks a real prize.
		/// </summary>
		public static int Main(string[] args)
		{
			Server server = new Server(Server.GameClientId, Server.GameClientSecret, Server.GameUsername, Server.GamePassword);
			int port = 8089;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--port")
				{
					port = int.Parse(args[++i]);
				}
				else if (args[i] == "--prize")
				{
					server.AddPrize(args[++i]);
				}
			}
			server.Start(port);
			Console.WriteLine("platform server on " + server.GetUrl());
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
