// Stand-in for the Unity engine: PlayerPrefs, kept in PlayerPrefs.json in Application.persistentDataPath
// (read on first use, written on every Set/Delete and on Save), so values survive a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly object sLock = new object();
		static Dictionary<string, int> sInts;
		static Dictionary<string, float> sFloats;
		static Dictionary<string, string> sStrings;
		static string sFile;

		sealed class Store
		{
			public Dictionary<string, int> Ints { get; set; }
			public Dictionary<string, float> Floats { get; set; }
			public Dictionary<string, string> Strings { get; set; }
		}

		static void Ensure()
		{
			if (sInts != null) return;
			sFile = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
			Store s = null;
			if (File.Exists(sFile))
			{
				try { s = JsonSerializer.Deserialize<Store>(File.ReadAllText(sFile)); }
				catch (Exception e) { Debug.LogWarning("PlayerPrefs: " + sFile + " unreadable: " + e.Message); }
			}
			sInts = (s != null ? s.Ints : null) ?? new Dictionary<string, int>();
			sFloats = (s != null ? s.Floats : null) ?? new Dictionary<string, float>();
			sStrings = (s != null ? s.Strings : null) ?? new Dictionary<string, string>();
		}
		static void Write()
		{
			string tmp = sFile + ".tmp";
			File.WriteAllText(tmp, JsonSerializer.Serialize(new Store { Ints = sInts, Floats = sFloats, Strings = sStrings }));
			File.Move(tmp, sFile, true);
		}
		static void Remove(string key) { sInts.Remove(key); sFloats.Remove(key); sStrings.Remove(key); }

		/// <summary>
		/// Each SetInt, SetFloat, SetString, DeleteKey and Save here rewrites the whole JSON file
		/// at once, unlike Unity, which keeps changes in memory and writes them to disk on Save or
		/// when the application quits.
		/// </summary>
		public static void SetInt(string key, int value) { lock (sLock) { Ensure(); Remove(key); sInts[key] = value; Write(); } }
		public static void SetFloat(string key, float value) { lock (sLock) { Ensure(); Remove(key); sFloats[key] = value; Write(); } }
		public static void SetString(string key, string value) { lock (sLock) { Ensure(); Remove(key); sStrings[key] = value ?? ""; Write(); } }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { lock (sLock) { Ensure(); int v; return sInts.TryGetValue(key, out v) ? v : defaultValue; } }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { lock (sLock) { Ensure(); float v; return sFloats.TryGetValue(key, out v) ? v : defaultValue; } }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { lock (sLock) { Ensure(); string v; return sStrings.TryGetValue(key, out v) ? v : defaultValue; } }
		public static bool HasKey(string key) { lock (sLock) { Ensure(); return sInts.ContainsKey(key) || sFloats.ContainsKey(key) || sStrings.ContainsKey(key); } }
		public static void DeleteKey(string key) { lock (sLock) { Ensure(); Remove(key); Write(); } }
		public static void Save() { lock (sLock) { Ensure(); Write(); } }

		/// <summary>Forgets the values read (the next call reads the file of the current persistentDataPath again).</summary>
		internal static void ResetCache() { lock (sLock) { sInts = null; sFloats = null; sStrings = null; sFile = null; } }
	}
}
