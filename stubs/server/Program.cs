// Stand-in for the game's server (the real one is not rebuilt): command-line start of GameServerStandIn.
// Port: first argument, else GAME_SERVER_PORT, else the port Resources/CaletySettings.json gives the client.
using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public const int DEFAULT_PORT = 18080;

		public static void Main(string[] args)
		{
			string arg = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			int port = int.TryParse(arg, out int p) ? p : SettingsPort();
			GameServerStandIn server = new GameServerStandIn();
			server.Start(port);
			ManualResetEvent quit = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (s, e) => quit.Set();
			quit.WaitOne();
			server.Stop();
		}

		// m_strLocalServerPort at m_iBuildEnvironmentSelected, as GameLoop.__initManagers reads it.
		public static int SettingsPort()
		{
			for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
			{
				string file = Path.Combine(d.FullName, "Resources", "CaletySettings.json");
				if (!File.Exists(file)) continue;
				JsonNode settings = JsonNode.Parse(File.ReadAllText(file));
				int env = settings["m_iBuildEnvironmentSelected"]?.GetValue<int>() ?? 0;
				return int.TryParse(settings["m_strLocalServerPort"]?[env]?.GetValue<string>(), out int port) ? port : DEFAULT_PORT;
			}
			return DEFAULT_PORT;
		}
	}
}
