using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game once per test run the way the host does (Init scene, then the roots of each scene
// the code loads), against the server stand-in, and keeps what the game logs.
public static partial class GameBoot
{
	static GameServer.GameServerStandIn sServer;
	static StringBuilder sLog = new StringBuilder();
	static bool sBooted;

	public static GameServer.GameServerStandIn Server { get { return sServer; } }

	public static string Log { get { lock (sLog) return sLog.ToString(); } }

	public static string LogSince(int start) { return Log.Substring(start); }

	public static void Ensure()
	{
		if (sBooted)
			return;
		sBooted = true;
		string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
		Directory.CreateDirectory(data);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", data);
		Console.SetOut(new LogWriter());
		sServer = new GameServer.GameServerStandIn();
		sServer.Log = line => { };
		sServer.Start(0);
		// The settings asset is loaded once and cached, as in Unity: point the client at this run's server.
		((CaletySettings)Resources.Load("CaletySettings")).m_strLocalServerPort[0] = sServer.Port.ToString();
		Player.SceneLoading += Program.CreateSceneRoots;
		new GameObject("InitLoop").AddComponent<InitLoop>();
		Assert.True(RunUntil(() => Log.Contains("Screen <color=#ffffff>Splash</color> has no prefab"), 30), Log);
	}

	// Runs frames until the condition holds or the time (seconds of wall clock) is up.
	public static bool RunUntil(Func<bool> condition, double seconds)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!condition())
		{
			if (watch.Elapsed.TotalSeconds > seconds)
				return false;
			Player.RunFrame(1f / 30f);
			Thread.Sleep(1);
		}
		return true;
	}

	// Runs frames for that long.
	public static void RunFor(double seconds) { RunUntil(() => false, seconds); }

	// Logs in the way the splash does (ScreenSplash: addActionLogin, done at E_LOGGED), once per run, and
	// restores the universe (addActionUniverse), so each test starts from the server's state; the Login blocker
	// screen the flow opens with its first action is built as its prefab would be.
	public static ManagerGameFlow LogIn()
	{
		Ensure();
		OpenLoginScreen();
		ManagerGameFlow flow = ManagerGameFlow.getThis();
		if (!flow.IsLogged)
		{
			flow.addActionLogin();
			Assert.True(RunUntil(() => flow.IsLogged && flow.hasPendingActions(), 20), Log);
		}
		Resync();
		return flow;
	}

	// Runs frames until no action of the game flow waits for the server's reply.
	public static void Settle() { Assert.True(RunUntil(() => ManagerGameFlow.getThis().hasPendingActions(), 20), Log); }

	// Queues the action, settles and gives what the game logged meanwhile.
	public static string Run(Action add)
	{
		int start = Log.Length;
		add();
		Settle();
		return LogSince(start);
	}

	// Loads the universe again, so the client's state is the server's (as at each login).
	public static string Resync() { return Run(ManagerGameFlow.getThis().addActionUniverse); }

	class LogWriter : TextWriter
	{
		public override Encoding Encoding { get { return Encoding.UTF8; } }
		public override void Write(char value) { lock (sLog) sLog.Append(value); }
		public override void Write(string value) { lock (sLog) sLog.Append(value); }
	}
}
