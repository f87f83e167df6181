// The start: does the Unity player's part and no more. It creates the root object that the Init scene
// holds, the root objects that the game's code looks up by name in each scene it loads, and runs
// frames through the stand-in engine (stubs/UnityEngine) while the game logs what it does.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Program
{
	const float FRAME = 1f / 30f;

	static int Main(string[] args)
	{
		float seconds = args.Length > 0 ? float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : 20f;
		Player.SceneLoading += CreateSceneRoots;

		// The Init scene.
		new GameObject("InitLoop").AddComponent<InitLoop>();

		Stopwatch watch = Stopwatch.StartNew();
		int frames = (int)(seconds / FRAME);
		for (int i = 0; i < frames && !Application.quitRequested; i++)
		{
			Player.RunFrame(FRAME);
			int wait = (int)((i + 1) * FRAME * 1000 - watch.ElapsedMilliseconds);
			if (wait > 0)
				Thread.Sleep(wait);
		}
		Player.SendApplicationQuit();
		Console.WriteLine("[host] ran " + frames + " frames");
		// The game's network and chat threads can't be aborted on .NET: end the process here.
		Environment.Exit(0);
		return 0;
	}

	// The roots of each scene that the code looks up by name (GameLoop.Awake finds the others first).
	public static void CreateSceneRoots(string scene)
	{
		Console.WriteLine("[host] scene " + scene);
		if (scene == "Main")
		{
			new GameObject("FingerGestures");
			new GameObject("EventSystem").AddComponent<EventSystem>();
			GameObject cameras = new GameObject("Scene Cameras");
			GameObject all = new GameObject("Scene Camera All");
			all.transform.SetParent(new GameObject("Scene Camera").transform);
			all.transform.parent.SetParent(cameras.transform);
			new GameObject("Scene Camera All Buffer").transform.SetParent(all.transform.parent);
			all.AddComponent<Camera>().tag = "MainCamera";
			GameObject ui = new GameObject("Scene Camera UI");
			ui.transform.SetParent(all.transform);
			ui.AddComponent<Camera>();
			new GameObject("ResourceLoader").AddComponent<ResourceLoader>();
			// The Main scene's GameLoop object also carries the scene optimiser (SceneOptimiser.SharedInstance finds it there).
			GameObject loop = new GameObject("GameLoop");
			loop.AddComponent<GameLoop>();
			loop.AddComponent<SceneOptimiser>();
		}
	}
}
