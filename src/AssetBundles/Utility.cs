/*
 * Maps the running platform to the bundle folder name and wraps a Unity WWW fetch of a bundle URL.
 * Download builds a DownloadProgress, whose constructor starts the fetch at once, either through
 * Unity's cache or as a plain request. The progress, size, done and bundle getters all read from
 * that WWW object.
 */
using UnityEngine;
using System;
using System.Net;
using System.IO;

namespace AssetBundles
{
	public class Utility
	{
		public const string AssetBundlesOutputPath = "AssetBundles";

		public static string GetPlatformName()
		{
			return GetPlatformForAssetBundles(Application.platform);
		}

		static private string GetPlatformForAssetBundles(RuntimePlatform platform)
		{
			switch (platform)
			{
			case RuntimePlatform.Android:
				return "Android";
			case RuntimePlatform.IPhonePlayer:
				return "iOS";
			case RuntimePlatform.WebGLPlayer:
				return "WebGL";
			case RuntimePlatform.WindowsPlayer:
				return "Windows";
			case RuntimePlatform.OSXPlayer:
				return "OSX";
			default:
				// Other platforms, including the editor, give null. AssetBundleManager turns that
				// into an empty name.
				return null;
			}
		}

		public static DownloadProgress Download(string url, bool cached)
		{	
			DownloadProgress prog = new DownloadProgress(url, cached);				
			return prog;
		}
	}
	public class DownloadProgress
	{
		private const int BUFFER_SIZE = 512;
		private WebRequest _request;
		private IAsyncResult _responseAsyncResult;
		private AssetBundle _assetBundle;
		private string _url;
		private bool _cached;
		private string _error;
		private long _bytesDownloaded;
		private bool _started;
		private WWW _www;
		private long _bytesTotal = 1;

		public DownloadProgress(string url, bool cached)
		{
			_url = url;		
			_started = false;
			_cached = cached;
			GetWebContent();
		}
		
		public long bytesDownloaded
		{
			get { return _www.bytesDownloaded; }				
		}
		
		public long bytesTotal
		{
			get
			{
				// Estimates the total from bytes so far divided by the fraction done: 300 bytes at
				// 0.25 gives 1200. With no progress yet it reports 1 rather than dividing by zero.
				if (progress == 0) return 1;
				return (long)(bytesDownloaded / progress);
			}
		}		

		public string url
		{
			get { return _url; }
		}

		public string error
		{
			get { return _error; }
		}
		
		public float progress
		{
			get { return _www.progress; }				
		}

		public bool isDone 
		{
			get{ return _www.isDone;}
		}

		public bool isStarted
		{
			get { return _started; }
		}
		
		public void Start()
		{
			_started = true;			
		}

		void GetWebContent()
		{
			_request = WebRequest.Create(_url);
			ResponseCallbackWWW();
		}

		void ResponseCallbackWWW()
		{		
			if (_cached)
			{					
				// Version 0 is passed with the URL as the cache version.
				_www = WWW.LoadFromCacheOrDownload(_url, 0);	
			}
			else
			{					
				_www = new WWW(_url);
			}	
		}

		public AssetBundle assetBundle
		{
			get 
			{
				// _assetBundle is never assigned in this class, so this gives the WWW's bundle
				// once the fetch is done and null before then.
				if (_assetBundle == null && isDone)
				{	
					return _www.assetBundle;
				}
				
				return _assetBundle;
			}
		}

		public void Dispose()
		{

		}
	}
}
