// Stands in for Unity's editor (UnityEditor): only what ExporterSettingsEditor uses. There is no inspector: fields give
// back the value passed in.
using System;
using UnityEngine;

namespace UnityEditor
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CustomEditor : Attribute
	{
		public CustomEditor(Type inspectedType) { }
	}

	public class Editor : ScriptableObject
	{
		public UnityEngine.Object target { get; set; }
		public virtual void OnInspectorGUI() { }
	}

	public static class EditorGUILayout
	{
		public static string TextField(string label, string text) { return text; }
		public static string TextArea(string text) { return text; }
		public static UnityEngine.Object ObjectField(string label, UnityEngine.Object obj, Type objType, bool allowSceneObjects) { return obj; }
	}

	// No assets are saved here.
	public static class EditorUtility
	{
		public static void SetDirty(UnityEngine.Object target) { }
	}

	public static class EditorStyles
	{
		public static GUIStyle miniButtonRight { get; } = new GUIStyle();
	}
}
