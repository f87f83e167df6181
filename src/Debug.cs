/*
 * Wraps UnityEngine.Debug in a class of the same name, so every log call, tagged or not, is first
 * stored in an in-memory history and is echoed to the Unity console only when a cached debug-build
 * flag is true. Each public static goes through the lazily created Instance, whose getter also
 * caches that flag once. The private __log overloads store the message through __addMessage and
 * then choose the Unity call by severity. The history, the tag list and a reused result list are
 * static and shared across threads, and mMessages also serves as the lock object. The draw, break
 * and assertion helpers are gated by the same cached flag.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Threading;

public class Debug
{
	/// <summary>
	/// The static constructor runs on whichever thread first touches the class, and that thread is
	/// recorded as mMainThread for the check in Instance.
	/// </summary>
	static Debug()
	{
		mMainThread = Thread.CurrentThread;
		mMessages = new List<TMessage>();
		mReturnMessages = new List<TMessage>();
		mTags = new List<string>();
	}

	#region PRIVATE SECTION

	/// <summary>
	/// Created on first use by Instance; it holds no state of its own, since all collections and
	/// flags are static.
	/// </summary>
	private static Debug				sInstance				= null;

	/// <summary>
	/// Cap on stored history: when the 101st message is added the oldest is dropped, so mMessages
	/// holds at most 100 entries once __addMessage returns.
	/// </summary>
	private readonly int			MAX_MESSAGES				= 100;

	private static List<TMessage>	mMessages					= null;
	/// <summary>
	/// Reused buffer returned by both query methods; each query clears and refills it, so a list a
	/// caller got earlier changes on the next query.
	/// </summary>
	private static List<TMessage>	mReturnMessages				= null;
	/// <summary>
	/// Distinct tags in first-seen order; untagged calls add the empty string here once.
	/// </summary>
	private static List<string>		mTags						= null;

	private static Thread			mMainThread					= null;
	/// <summary>
	/// Cached result of UnityEngine.Debug.isDebugBuild; it stays false unless Instance is first
	/// read on the thread recorded in the static constructor.
	/// </summary>
	private static bool				mIsDebugBuild				= false;
	/// <summary>
	/// Ensures the flag check runs only once; it is set to true even when the read was skipped, so
	/// a first access from another thread leaves mIsDebugBuild false for the rest of the run.
	/// </summary>
	private static bool				mIsDebugBuildSet			= false;

	#endregion

	#region PUBLIC INTERFACE

	/// <summary>
	/// History entry pairing a tag with the message object exactly as passed, not with its
	/// bracketed console text.
	/// </summary>
	public class TMessage
	{
		#region GLOBAL MEMBERS

		private TMessage()
		{}

		public TMessage(string _tag, object _object)
		{
			mTag = _tag;
			mObject = _object;
		}

		public string Tag
		{
			get
			{
				return mTag;
			}
		}

		public object Object
		{
			get
			{
				return mObject;
			}
		}

		#endregion

		#region PRIVATE SECTION

		private object mObject = null;
		private string mTag = string.Empty;

		#endregion
	}

	public static Debug Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new Debug();
			}

			// The Unity property is read only when the current thread is the recorded one;
			// otherwise the default false is kept.
			if (!mIsDebugBuildSet)
			{
				if (mMainThread.Equals(Thread.CurrentThread))
				{
					mIsDebugBuild = UnityEngine.Debug.isDebugBuild;
				}

				mIsDebugBuildSet = true;
			}

			return sInstance;
		}
	}

	/// <summary>
	/// Unlike the private IsDebugBuild, this asks Unity on every call and ignores the cached flag.
	/// </summary>
	public static bool isDebugBuild { get { return UnityEngine.Debug.isDebugBuild; } }
	
	public static void Log(object _message)
	{
		Instance.__log(string.Empty, _message, eSeverity.E_LOG);
	}
	
	public static void LogWarning(object _message)
	{
		Instance.__log(string.Empty, _message, eSeverity.E_WARNING);
	}
	
	public static void LogError(object _message)
	{
		Instance.__log(string.Empty, _message, eSeverity.E_ERROR);
	}
	
	public static void Log(object _message, UnityEngine.Object _context)
	{
		Instance.__log(string.Empty, _message, _context, eSeverity.E_LOG);
	}
	
	public static void LogWarning(object _message, UnityEngine.Object _context)
	{
		Instance.__log(string.Empty, _message, _context, eSeverity.E_WARNING);
	}
	
	public static void LogError(object _message, UnityEngine.Object _context)
	{
		Instance.__log(string.Empty, _message, _context, eSeverity.E_ERROR);
	}
	
	/// <summary>
	/// string.Format runs before __log, so the formatting cost and any FormatException occur even
	/// when nothing is printed.
	/// </summary>
	public static void LogFormat(string _format, params object[] _args)
	{
		Instance.__log(string.Empty, string.Format(_format, _args), eSeverity.E_LOG);
	}
	
	public static void LogWarningFormat(string _format, params object[] _args)
	{
		Instance.__log(string.Empty, string.Format(_format, _args), eSeverity.E_WARNING);
	}
	
	public static void LogErrorFormat(string _format, params object[] _args)
	{
		Instance.__log(string.Empty, string.Format(_format, _args), eSeverity.E_ERROR);
	}
	
	public static void LogFormat(UnityEngine.Object _context, string _format, params object[] _args)
	{
		Instance.__log(string.Empty, string.Format(_format, _args), _context, eSeverity.E_LOG);
	}
	
	public static void LogWarningFormat(UnityEngine.Object _context, string _format, params object[] _args)
	{
		Instance.__log(string.Empty, string.Format(_format, _args), _context, eSeverity.E_WARNING);
	}
	
	public static void LogErrorFormat(UnityEngine.Object _context, string _format, params object[] _args)
	{
		Instance.__log(string.Empty, string.Format(_format, _args), _context, eSeverity.E_ERROR);
	}

	public static void TaggedLog(string _tag, object _message)
	{
		Instance.__log(_tag, _message, eSeverity.E_LOG);
	}
	
	public static void TaggedLogWarning(string _tag, object _message)
	{
		Instance.__log(_tag, _message, eSeverity.E_WARNING);
	}
	
	public static void TaggedLogError(string _tag, object _message)
	{
		Instance.__log(_tag, _message, eSeverity.E_ERROR);
	}
	
	public static void TaggedLog(string _tag, object _message, UnityEngine.Object _context)
	{
		Instance.__log(_tag, _message, _context, eSeverity.E_LOG);
	}
	
	public static void TaggedLogWarning(string _tag, object _message, UnityEngine.Object _context)
	{
		Instance.__log(_tag, _message, _context, eSeverity.E_WARNING);
	}
	
	public static void TaggedLogError(string _tag, object _message, UnityEngine.Object _context)
	{
		Instance.__log(_tag, _message, _context, eSeverity.E_ERROR);
	}
	
	public static void TaggedLogFormat(string _tag, string _format, params object[] _args)
	{
		Instance.__log(_tag, string.Format(_format, _args), eSeverity.E_LOG);
	}
	
	public static void TaggedLogWarningFormat(string _tag, string _format, params object[] _args)
	{
		Instance.__log(_tag, string.Format(_format, _args), eSeverity.E_WARNING);
	}
	
	public static void TaggedLogErrorFormat(string _tag, string _format, params object[] _args)
	{
		Instance.__log(_tag, string.Format(_format, _args), eSeverity.E_ERROR);
	}
	
	public static void TaggedLogFormat(string _tag, UnityEngine.Object _context, string _format, params object[] _args)
	{
		Instance.__log(_tag, string.Format(_format, _args), _context, eSeverity.E_LOG);
	}
	
	public static void TaggedLogWarningFormat(string _tag, UnityEngine.Object _context, string _format, params object[] _args)
	{
		Instance.__log(_tag, string.Format(_format, _args), _context, eSeverity.E_WARNING);
	}
	
	public static void TaggedLogErrorFormat(string _tag, UnityEngine.Object _context, string _format, params object[] _args)
	{
		Instance.__log(_tag, string.Format(_format, _args), _context, eSeverity.E_ERROR);
	}

	public static void DrawLine(Vector3 _start, Vector3 _end)
	{
		// The draw helpers use the cached flag, so they do nothing if the flag was never read on
		// the recorded thread.
		if (Instance.IsDebugBuild)
		{
			UnityEngine.Debug.DrawLine(_start, _end);
		}
	}
	
	public static void DrawLine(Vector3 _start, Vector3 _end, Color _color)
	{
		if (Instance.IsDebugBuild)
		{
			UnityEngine.Debug.DrawLine(_start, _end, _color);
		}
	}

	public static void DrawLine(Vector3 _start, Vector3 _end, Color _color, float _duration)
	{
		if (Instance.IsDebugBuild)
		{
			UnityEngine.Debug.DrawLine(_start, _end, _color, _duration);
		}
	}

	public static void DrawLine(Vector3 _start, Vector3 _end, Color _color, float _duration, bool _depthTest)
	{
		if (Instance.IsDebugBuild)
		{
			UnityEngine.Debug.DrawLine(_start, _end, _color, _duration, _depthTest);
		}
	}

	public static void DrawRay(Vector3 _start, Vector3 _dir)
	{
		if (Instance.IsDebugBuild)
		{
			UnityEngine.Debug.DrawRay(_start, _dir);
		}
	}
	
	public static void DrawRay(Vector3 _start, Vector3 _dir, Color _color)
	{
		if (Instance.IsDebugBuild)
		{
			UnityEngine.Debug.DrawRay(_start, _dir, _color);
		}
	}

	public static void DrawRay(Vector3 _start, Vector3 _dir, Color _color, float _duration)
	{
		if (Instance.IsDebugBuild)
		{
			UnityEngine.Debug.DrawRay(_start, _dir, _color, _duration);
		}
	}

	public static void DrawRay(Vector3 _start, Vector3 _dir, Color _color, float _duration, bool _depthTest)
	{
		if (Instance.IsDebugBuild)
		{
			UnityEngine.Debug.DrawRay(_start, _dir, _color, _duration, _depthTest);
		}
	}
	
	public static void Assert(bool _condition)
	{
		// do nothing
	}
	
	public static void Assert(bool _condition, UnityEngine.Object _context)
	{
		// do nothing
	}
	
	/// <summary>
	/// A failed assertion is logged at plain log severity with an empty tag, so it lands in the
	/// history as an untagged message; the context overload below drops _context.
	/// </summary>
	public static void Assert(bool _condition, object _message)
	{
		if (Instance.IsDebugBuild)
		{
			if (!_condition)
			{
				Log("[ASSERT FAILED] " + _message);
			}
		}
	}
	
	public static void Assert(bool _condition, object _message, UnityEngine.Object _context)
	{
		if (Instance.IsDebugBuild)
		{
			if (!_condition)
			{
				Log("[ASSERT FAILED] " + _message);
			}
		}
	}
	
	public static void AssertFormat(bool _condition, string _format, params object[] _args)
	{
		// do nothing
	}
	
	public static void AssertFormat(bool _condition, UnityEngine.Object _context, string _format, params object[] _args)
	{
		// do nothing
	}

	/// <summary>
	/// No condition is checked here; in a debug build the message is always logged with the
	/// assertion prefix.
	/// </summary>
	public static void LogAssertion(object _message)
	{
		if (Instance.IsDebugBuild)
		{
			Log("[ASSERT FAILED] " + _message);
		}
	}
	
	public static void LogAssertion(object _message, UnityEngine.Object _context)
	{
		if (Instance.IsDebugBuild)
		{
			Log("[ASSERT FAILED] " + _message);
		}
	}

	public static void Break()
	{
		if (Instance.IsDebugBuild)
		{
			UnityEngine.Debug.Break();
		}
	}
	
	public static void ClearDeveloperConsole()
	{
		if (Instance.IsDebugBuild)
		{
			UnityEngine.Debug.ClearDeveloperConsole();
		}
	}

	public static List<TMessage> getAllMessages()
	{
		return Instance.__getAllMessages();
	}

	public static List<TMessage> getMessagesByTag(string _tag)
	{
		return Instance.__getMessagesByTag(_tag);
	}
	
	public static List<string> getAllTags()
	{
		return Instance.__getAllTags();
	}

	#endregion

	#region GLOBAL MEMBERS

	private bool IsDebugBuild
	{
		get
		{
			return mIsDebugBuild;
		}
	}

	#endregion

	#region PRIVATE SECTION

	private enum eSeverity
	{
		E_ERROR,
		E_WARNING,
		E_LOG
	};

	private void __addMessage(string _tag, object _message)
	{
		// Worker threads (the network thread) log too, so the lists are changed and read under lock.
		lock (mMessages)
		{
			if (!mTags.Contains(_tag))
			{
				mTags.Add(_tag);
			}

			mMessages.Add(new TMessage(_tag, _message));
			
			// Each call adds exactly one entry, so removing a single oldest item is enough to keep
			// the count at MAX_MESSAGES.
			if (mMessages.Count > MAX_MESSAGES)
			{
				mMessages.RemoveAt(0);
			}
		}
	}

	/// <summary>
	/// Messages are recorded before the flag check, so non-debug builds still keep the last 100
	/// entries for the query methods even though nothing reaches the console.
	/// </summary>
	private void __log(string _tag, object _message, eSeverity _severity)
	{
		__addMessage(_tag, _message);

		// Example: TaggedLog("net", 5) prints "[net] 5", while Log("hi") prints "[] hi" because
		// untagged calls pass string.Empty as the tag.
		if (mIsDebugBuild)
		{
			switch (_severity)
			{
			case eSeverity.E_ERROR:
					UnityEngine.Debug.LogError("[" + _tag + "] " + _message);
					break;
			case eSeverity.E_WARNING:
					UnityEngine.Debug.LogWarning("[" + _tag + "] " + _message);
					break;
			case eSeverity.E_LOG:
					UnityEngine.Debug.Log("[" + _tag + "] " + _message);
					break;
			}
		}
	}
	
	/// <summary>
	/// Same flow as the overload above, but _context is passed to Unity with the text.
	/// </summary>
	private void __log(string _tag, object _message, UnityEngine.Object _context, eSeverity _severity)
	{
		__addMessage(_tag, _message);

		if (mIsDebugBuild)
		{
			switch (_severity)
			{
			case eSeverity.E_ERROR:
					UnityEngine.Debug.LogError("[" + _tag + "] " + _message, _context);
					break;
			case eSeverity.E_WARNING:
					UnityEngine.Debug.LogWarning("[" + _tag + "] " + _message, _context);
					break;
			case eSeverity.E_LOG:
					UnityEngine.Debug.Log("[" + _tag + "] " + _message, _context);
					break;
			}
		}
	}

	private List<TMessage> __getAllMessages()
	{
		lock (mMessages)
		{
			// The clear and refill happen under the lock, but the shared list is returned after
			// the lock is released.
			mReturnMessages.Clear();

			foreach (TMessage message in mMessages)
			{
				mReturnMessages.Add(message);
			}
		}

		return mReturnMessages;
	}

	private List<TMessage> __getMessagesByTag(string _tag)
	{
		lock (mMessages)
		{
			mReturnMessages.Clear();
			
			foreach (TMessage message in mMessages)
			{
				// String equality is ordinal here, so passing "" selects every untagged message
				// and tags differing only in case stay separate.
				if (message.Tag == _tag)
				{
					mReturnMessages.Add(message);
				}
			}
		}
		
		return mReturnMessages;
	}

	private List<string> __getAllTags()
	{
		// Returns the live tag list itself, so it keeps growing as new tags are logged after this
		// call.
		return mTags;
	}

	#endregion
}
