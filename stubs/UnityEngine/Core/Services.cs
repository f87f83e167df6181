// Stand-in for the Unity engine: Time, Application, Debug, Screen, SystemInfo, QualitySettings, Input, Physics
// and small engine types. Devices are plain: input holds a settable state (no input by default).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; } = 1f / 30f;
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;

		internal static void BeginFrame(float dt)
		{
			frameCount++;
			deltaTime = dt * timeScale;
			time += deltaTime;
			// realtimeSinceStartup only adds up the dt passed to each frame, so it follows the
			// frame times the host chooses and not the wall clock, which Unity reads; for example,
			// ten frames of 1/30 give about 0.333 whatever time really passed.
			realtimeSinceStartup += dt;
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
	}
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public static class Application
	{
		static string sPersistent;
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = sPersistent ?? (sPersistent = Path.Combine(AppContext.BaseDirectory, "PersistentData"));
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>Set when the game asks to quit; the host ends its frame loop.</summary>
		public static bool quitRequested { get; private set; }
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			quitRequested = true;
		}
	}

	public static class Debug
	{
		static readonly object sLock = new object();
		public static bool isDebugBuild { get { return true; } }
		static void Write(string level, object message)
		{
			string s = message == null ? "Null" : message.ToString();
			lock (sLock) Console.Out.WriteLine(level == null ? s : level + ": " + s);
		}
		public static void Log(object message) { Write(null, message); }
		public static void Log(object message, Object context) { Write(null, message); }
		public static void LogWarning(object message) { Write("Warning", message); }
		public static void LogWarning(object message, Object context) { Write("Warning", message); }
		public static void LogError(object message) { Write("Error", message); }
		public static void LogError(object message, Object context) { Write("Error", message); }
		public static void LogException(Exception exception) { Write("Exception", exception); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
		public static void Break() { }
		public static void ClearDeveloperConsole() { }
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
	}

	public static class SystemInfo
	{
		public static bool supportsImageEffects { get { return true; } }
		public static string deviceModel { get { return "PC"; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
		public static int pixelLightCount { get; set; } = 4;
		/// <summary>
		/// The index and flag are ignored and nothing changes here; Unity switches to the quality
		/// level at that index.
		/// </summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	/// <summary>Input state: no device; tests and the host set what they need (held keys/buttons, the frame's presses).</summary>
	public static class Input
	{
		public static Vector3 mousePosition { get; set; }
		public static bool multiTouchEnabled { get; set; } = true;
		public static Touch[] touches { get; set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static readonly HashSet<KeyCode> KeysHeld = new HashSet<KeyCode>(), KeysDown = new HashSet<KeyCode>(), KeysUp = new HashSet<KeyCode>();
		public static readonly bool[] MouseHeld = new bool[3], MouseDown = new bool[3], MouseUp = new bool[3];
		public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
		public static bool GetKey(KeyCode key) { return KeysHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return KeysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return KeysUp.Contains(key); }
		public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && MouseHeld[button]; }
		public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && MouseDown[button]; }
		public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && MouseUp[button]; }
		public static float GetAxis(string axisName) { float v; return Axes.TryGetValue(axisName, out v) ? v : 0f; }
		/// <summary>Presses and releases last one frame.</summary>
		internal static void EndFrame()
		{
			KeysDown.Clear(); KeysUp.Clear();
			for (int i = 0; i < 3; i++) MouseDown[i] = MouseUp[i] = false;
		}
	}

	public static class Physics
	{
		/// <summary>
		/// No colliders exist here: Raycast always reports no hit with a default hitInfo, and
		/// RaycastAll an empty array, where Unity tests the ray against the scene's colliders.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = new RaycastHit(); return false; }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) { return new RaycastHit[0]; }
	}
}
