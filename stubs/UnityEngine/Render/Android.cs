// Stands in for Unity (Android Java bridge, on-screen keyboard). There is no Java VM: calls do nothing and return the
// type's default value.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }

		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
		public T GetStatic<T>(string fieldName) { return default(T); }
		public IntPtr GetRawObject() { return IntPtr.Zero; }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class AndroidJNI
	{
		public static IntPtr NewGlobalRef(IntPtr obj) { return obj; }
	}

	public sealed class TouchScreenKeyboard
	{
		// No keyboard is ever shown.
		public static Rect area { get { return new Rect(0f, 0f, 0f, 0f); } }
	}
}
