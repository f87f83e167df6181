/*
 * Wraps the native Calety zlib and zip routines for managed byte arrays, as a singleton component
 * on the GameContext host. GZipByteStream and UnGZipByteStream copy the input into an unmanaged
 * block, call the native function, copy any returned bytes into a new array, and then release the
 * native result. The progressive pairs keep their unmanaged input alive between calls and are used
 * as Start, then Next repeatedly, then End. Zip archives are addressed by a long handle from
 * OpenZipFile. Each Move or Locate call stores the parsed JSON entry state for that handle,
 * ZipGetCurrentFileInfo and ZipReadCurrentEntry read it, and CloseZipFile discards it.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

using System.Collections.Generic;

using SimpleJSON;


public class ZLibManager : MonoBehaviour 
{
	
	
	#region medthod_imports

	/// <summary>
	/// Zip handles cross this boundary as byte arrays built by CaletyUtils.ConvertLongToBytes, and
	/// the entry calls return a pointer to an ANSI JSON string.
	/// </summary>
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void ZLib_Initialise();
	
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern int ZLib_GZipByteStream([In] System.IntPtr kInStream, int iInStreamSize, out System.IntPtr kOutStream, out int iOutStreamSize);
	
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern int ZLib_UnGZipByteStream([In] System.IntPtr kInStream, int iInStreamSize, out System.IntPtr kOutStream, out int iOutStreamSize);
	
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void ZLib_FreeLastStreamResult();
	
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void ZLib_ProgressiveGZipStart([In] System.IntPtr kInStream, int iInStreamSize);
	
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern int ZLib_ProgressiveGZipNext(out System.IntPtr kOutStream, out int iOutStreamSize);
	
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void ZLib_ProgressiveGZipEnd();
	
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void ZLib_ProgressiveUnGZipStart([In] System.IntPtr kInStream, int iInStreamSize);
	
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern int ZLib_ProgressiveUnGZipNext(out System.IntPtr kOutStream, out int iOutStreamSize);
	
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void ZLib_ProgressiveUnGZipEnd();
	
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void ZLib_OpenZipFile([In] string strFilePath, [In] string strPassword, out System.IntPtr kOutMemAddress, out int iOutMemAddressSize);

	[DllImport ("Calety", CharSet= CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	private static extern System.IntPtr ZLib_ZipFileMoveToFirstEntry(byte[] iZipFileHandle);
	
	[DllImport ("Calety", CharSet= CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	private static extern System.IntPtr ZLib_ZipFileMoveToNextEntry(byte[] iZipFileHandle);
	
	[DllImport ("Calety", CharSet= CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	private static extern System.IntPtr ZLib_ZipFileLocateEntry(byte[] iZipFileHandle, [In] string strFileName);
	
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void ZLib_ZipReadCurrentEntry(byte[] iZipFileHandle, int iMaxBufferSize, out System.IntPtr kOutStream, out int iOutStreamSize);
	
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void ZLib_ZipFreeLastStreamResult();
	
	[DllImport ("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void ZLib_CloseZipFile(byte[] iZipFileHandle);

	#endregion
	
	#region enums
	
	/// <summary>
	/// Set by ProcessZipCurrentFileInfoJSONInternal from the JSON result string; Z_ZIP_OK is also
	/// the enum's default value.
	/// </summary>
	public enum eZipResult
	{	
		Z_ZIP_OK = 0,
		Z_ZIP_EOF = 1,
		Z_ZIP_ERROR = 2,
		Z_ZIP_NOT_FOUND = 3
	};
	
	/// <summary>
	/// These values are not the raw native codes; ConvertIntToZLibResult translates them, so raw 0
	/// becomes Z_OK = 1.
	/// </summary>
	public enum eZLibResult
	{
		Z_UNKNOWN		=	0,
		Z_OK			=	1,
		Z_STREAM_END	=	2,
		Z_NEED_DICT		=	3,
        Z_ERRNO			=	4,
        Z_STREAM_ERROR	=	5,
        Z_DATA_ERROR	=	6,
        Z_MEM_ERROR		=	7,
        Z_BUF_ERROR		=	8,
        Z_VERSION_ERROR =	9
	};
	#endregion
	
	#region structs
	
	/// <summary>
	/// Filled from the fileInfo object of the native JSON; ZipReadCurrentEntry passes
	/// m_kUncompressedSize as its buffer limit.
	/// </summary>
	public class ZipFileInfo
	{
		public string m_strFileName;
		public int m_kCompressedSize;
		public int m_kUncompressedSize;
		public int m_kCrc;
	}
	
	/// <summary>
	/// m_kFileInfo stays null when the JSON had no fileInfo object or did not parse.
	/// </summary>
	public class ZipEntryOp
	{
		public ZipFileInfo m_kFileInfo;
		public eZipResult m_eOpResult;
	};
	
	#endregion
	
     private static ZLibManager s_pInstance = null;
    /// <summary>
    /// Added to the GameContext host and initialised on first access; AddMainComponent returns the
    /// host's existing component if one is already there.
    /// </summary>
    public static ZLibManager SharedInstance
    {
         get{
             if(s_pInstance==null)
             {
                 s_pInstance  = GameContext.AddMainComponent<ZLibManager>();
                 s_pInstance.Initialise();
             }
             return s_pInstance;       
            }
    }
	
	/// <summary>
	/// Guards Initialise so that ZLib_Initialise runs once per instance.
	/// </summary>
	bool m_bInitialised = false;
	
	/// <summary>
	/// Unmanaged copies of the progressive inputs, held from Start until End; IntPtr.Zero means
	/// none is held.
	/// </summary>
	System.IntPtr m_kProgressiveZipStreamPointer = System.IntPtr.Zero;
	System.IntPtr m_kProgressiveUnzipStreamPointer = System.IntPtr.Zero;
	
	/// <summary>
	/// Latest entry state for each archive handle. Each Move or Locate call replaces it, and
	/// CloseZipFile removes it.
	/// </summary>
	Dictionary<long, ZipEntryOp> m_kZipCurrentFileOp = new Dictionary<long, ZipEntryOp>();
	/// <summary>
	/// Eight-byte scratch buffer that every OpenZipFile call reuses to receive the native handle
	/// bytes.
	/// </summary>
	byte[] m_kZipFileHandleBuf = new byte[8];
	
	/// <summary>
	/// Example: {"result":"Z_EOF"} gives Z_ZIP_EOF with a null m_kFileInfo, and a null parse result
	/// also gives Z_ZIP_EOF.
	/// </summary>
	void ProcessZipCurrentFileInfoJSONInternal(long iZipFileHandle, string strFileInfoJSON)
	{
		JSONNode pFileInfoJSON = JSON.Parse(strFileInfoJSON);
		
		ZipEntryOp pCurrFileOp = new ZipEntryOp();
	
		if(pFileInfoJSON != null)
		{
			// A result string other than the four compared below leaves m_eOpResult at its
			// default, Z_ZIP_OK.
			string strFileOpResult = (string)pFileInfoJSON["result"];
			if(strFileOpResult.CompareTo("Z_OK") == 0)
			{
				pCurrFileOp.m_eOpResult = eZipResult.Z_ZIP_OK;
			}
			else if(strFileOpResult.CompareTo("Z_ERRNO") == 0)
			{
				pCurrFileOp.m_eOpResult = eZipResult.Z_ZIP_ERROR;
			}
			else if(strFileOpResult.CompareTo("Z_EOF") == 0)
			{
				pCurrFileOp.m_eOpResult = eZipResult.Z_ZIP_EOF;
			}
			else if(strFileOpResult.CompareTo("Z_NOT_FOUND") == 0)
			{
				pCurrFileOp.m_eOpResult = eZipResult.Z_ZIP_NOT_FOUND;
			}
		
			if(pFileInfoJSON["fileInfo"] != null)
			{
				pCurrFileOp.m_kFileInfo = new ZipFileInfo();
				pCurrFileOp.m_kFileInfo.m_strFileName = (string)pFileInfoJSON["fileInfo"]["filename"];
				pCurrFileOp.m_kFileInfo.m_kCompressedSize = pFileInfoJSON["fileInfo"]["compressedSize"].AsInt;
				pCurrFileOp.m_kFileInfo.m_kUncompressedSize = pFileInfoJSON["fileInfo"]["uncompressedSize"].AsInt;
				pCurrFileOp.m_kFileInfo.m_kCrc = pFileInfoJSON["fileInfo"]["crc"].AsInt;
			}
		
		}
		else
		{
			pCurrFileOp.m_eOpResult = eZipResult.Z_ZIP_EOF;
		}
		
		// Uses the indexer, so a repeated call for the same handle overwrites the stored state
		// instead of throwing.
		m_kZipCurrentFileOp[iZipFileHandle] = pCurrFileOp;
	
	}
	
	/// <summary>
	/// Its result is used only in log text. For example, -3 becomes Z_DATA_ERROR, and a code
	/// outside -6..2, such as -7, falls through to Z_UNKNOWN.
	/// </summary>
	eZLibResult ConvertIntToZLibResult(int iResult)
	{
		
		switch(iResult)
		{
		case 0: return eZLibResult.Z_OK;
		case 1: return eZLibResult.Z_STREAM_END;
		case 2: return eZLibResult.Z_NEED_DICT;
		case -1: return eZLibResult.Z_ERRNO;
		case -2: return eZLibResult.Z_STREAM_ERROR;
		case -3: return eZLibResult.Z_DATA_ERROR;
		case -4: return eZLibResult.Z_MEM_ERROR;
		case -5: return eZLibResult.Z_BUF_ERROR;
		case -6: return eZLibResult.Z_VERSION_ERROR;
			
		}
		
		return eZLibResult.Z_UNKNOWN;
		
	}

	#region init	
	/// <summary>
	/// Calls after the first do nothing.
	/// </summary>
	public void Initialise()
	{
		if(!m_bInitialised)
		{
			ZLib_Initialise();
			m_bInitialised = true;
		}
	}
	#endregion
	
	#region functions
	
	/// <summary>
	/// Returns null when the native call yields no bytes. A negative return code is only logged,
	/// and any output is still copied. The ref array is never reassigned.
	/// </summary>
	public byte[] GZipByteStream(ref byte[] kByteStream)
	{
		byte[] pRetBytes = null;
		
		// Marshal.SizeOf of a byte is 1, so a 1024-byte input allocates 1024 unmanaged bytes; an
		// empty array throws IndexOutOfRangeException here, before anything is allocated.
		int iKByteStreamTotalSize = Marshal.SizeOf(kByteStream[0])*kByteStream.Length;
		
		System.IntPtr pKByteStreamPointer = Marshal.AllocHGlobal(iKByteStreamTotalSize);
		System.IntPtr pReturnStreamPointer = System.IntPtr.Zero;
		int iReturnStreamSize = -1;
		try
		{			
			
			Marshal.Copy(kByteStream, 0, pKByteStreamPointer, kByteStream.Length);
			int iRet = ZLib_GZipByteStream(pKByteStreamPointer, kByteStream.Length, out pReturnStreamPointer, out iReturnStreamSize);
			
		
			if(iRet < 0)
			{
				Debug.Log("ZLIB ERROR: "+(ConvertIntToZLibResult(iRet)).ToString());
			}
			
			if(iReturnStreamSize > 0)
			{
				pRetBytes = new byte[iReturnStreamSize];
				Marshal.Copy(pReturnStreamPointer, pRetBytes, 0, iReturnStreamSize);
				// The bytes are copied out before the native result is released, because the
				// pointer cannot be read after this call.
				ZLib_FreeLastStreamResult();
			}
		
		}
		finally
		{
			// Frees the unmanaged input copy even when the native call or a copy throws.
			Marshal.FreeHGlobal(pKByteStreamPointer);
		}
		return pRetBytes;
	}
	
	
	/// <summary>
	/// Same flow as GZipByteStream but through the native decompress call, with the same null,
	/// logging and empty-input behaviour.
	/// </summary>
	public byte[] UnGZipByteStream(ref byte[] kByteStream)
	{
		byte[] pRetBytes = null;
		
		int iKByteStreamTotalSize = Marshal.SizeOf(kByteStream[0])*kByteStream.Length;
		
		System.IntPtr pKByteStreamPointer = Marshal.AllocHGlobal(iKByteStreamTotalSize);
		System.IntPtr pReturnStreamPointer = System.IntPtr.Zero;
		int iReturnStreamSize = -1;
		try
		{			
			
			Marshal.Copy(kByteStream, 0, pKByteStreamPointer, kByteStream.Length);
			int iRet = ZLib_UnGZipByteStream(pKByteStreamPointer, kByteStream.Length, out pReturnStreamPointer, out iReturnStreamSize);
			
			if(iRet < 0)
			{
				Debug.Log("ZLIB ERROR: "+(ConvertIntToZLibResult(iRet)).ToString());
			}
			
			if(iReturnStreamSize > 0)
			{
				pRetBytes = new byte[iReturnStreamSize];
				Marshal.Copy(pReturnStreamPointer, pRetBytes, 0, iReturnStreamSize);
				ZLib_FreeLastStreamResult();
			}
		
		}
		finally
		{
			Marshal.FreeHGlobal(pKByteStreamPointer);
		}
		return pRetBytes;
	}
	
	
	/// <summary>
	/// Frees any input still held from an earlier Start, then passes a fresh unmanaged copy to the
	/// native side.
	/// </summary>
	public void ProgressiveGZipStart(ref byte[] kByteStream)
	{
		int iKByteStreamTotalSize = Marshal.SizeOf(kByteStream[0])*kByteStream.Length;
		if(m_kProgressiveZipStreamPointer != System.IntPtr.Zero)
		{
			Marshal.FreeHGlobal(m_kProgressiveZipStreamPointer);
			m_kProgressiveZipStreamPointer = System.IntPtr.Zero;
		}
		
		// Allocated outside the try and not freed by its empty finally; only ProgressiveGZipEnd or
		// the next Start frees it.
		m_kProgressiveZipStreamPointer = Marshal.AllocHGlobal(iKByteStreamTotalSize);
		try
		{			
			
			Marshal.Copy(kByteStream, 0, m_kProgressiveZipStreamPointer, kByteStream.Length);
			ZLib_ProgressiveGZipStart(m_kProgressiveZipStreamPointer, kByteStream.Length);
		
		}
		finally
		{
		}
	}
	
	/// <summary>
	/// Returns null when the native side reports no bytes. Otherwise the chunk is copied into a new
	/// array and the native result is released before returning.
	/// </summary>
	public byte[] ProgressiveGZipNext()
	{
		
		byte[] pRetBytes = null;
		System.IntPtr pReturnStreamPointer = System.IntPtr.Zero;
		int iReturnStreamSize = -1;
		int iRet = ZLib_ProgressiveGZipNext(out pReturnStreamPointer, out iReturnStreamSize);
		
		if(iRet < 0)
		{
			Debug.Log("ZLIB ERROR: "+(ConvertIntToZLibResult(iRet)).ToString());
		}
			
		if(iReturnStreamSize > 0)
		{
			pRetBytes = new byte[iReturnStreamSize];
			Marshal.Copy(pReturnStreamPointer, pRetBytes, 0, iReturnStreamSize);
			ZLib_FreeLastStreamResult();
		}
		return pRetBytes;
	}
	
	/// <summary>
	/// Frees the held input if there is one, and calls ZLib_ProgressiveGZipEnd even when nothing is
	/// held.
	/// </summary>
	public void ProgressiveGZipEnd()
	{
		if(m_kProgressiveZipStreamPointer != System.IntPtr.Zero)
		{
			Marshal.FreeHGlobal(m_kProgressiveZipStreamPointer);
			m_kProgressiveZipStreamPointer = System.IntPtr.Zero;
		}
		
		ZLib_ProgressiveGZipEnd();
	}
	
	
	/// <summary>
	/// Decompression counterpart of ProgressiveGZipStart, with its own pointer field kept apart
	/// from the compression one.
	/// </summary>
	public void ProgressiveUnGZipStart(ref byte[] kByteStream)
	{
		int iKByteStreamTotalSize = Marshal.SizeOf(kByteStream[0])*kByteStream.Length;
		if(m_kProgressiveUnzipStreamPointer != System.IntPtr.Zero)
		{
			Marshal.FreeHGlobal(m_kProgressiveUnzipStreamPointer);
			m_kProgressiveUnzipStreamPointer = System.IntPtr.Zero;
		}
		
		m_kProgressiveUnzipStreamPointer = Marshal.AllocHGlobal(iKByteStreamTotalSize);
		try
		{			
			
			Marshal.Copy(kByteStream, 0, m_kProgressiveUnzipStreamPointer, kByteStream.Length);
			ZLib_ProgressiveUnGZipStart(m_kProgressiveUnzipStreamPointer, kByteStream.Length);
		
		}
		finally
		{
		}
	}
	
	/// <summary>
	/// Same flow as ProgressiveGZipNext, and it also releases each chunk with
	/// ZLib_FreeLastStreamResult.
	/// </summary>
	public byte[] ProgressiveUnGZipNext()
	{
		
		byte[] pRetBytes = null;
		System.IntPtr pReturnStreamPointer = System.IntPtr.Zero;
		int iReturnStreamSize = -1;
		int iRet = ZLib_ProgressiveUnGZipNext(out pReturnStreamPointer, out iReturnStreamSize);
		
		if(iRet < 0)
		{
			Debug.Log("ZLIB ERROR: "+(ConvertIntToZLibResult(iRet)).ToString());
		}
			
		if(iReturnStreamSize > 0)
		{
			pRetBytes = new byte[iReturnStreamSize];
			Marshal.Copy(pReturnStreamPointer, pRetBytes, 0, iReturnStreamSize);
			ZLib_FreeLastStreamResult();
		}
		return pRetBytes;
	}
	
	/// <summary>
	/// Frees the held decompression input if there is one, then calls ZLib_ProgressiveUnGZipEnd.
	/// </summary>
	public void ProgressiveUnGZipEnd()
	{
		if(m_kProgressiveUnzipStreamPointer != System.IntPtr.Zero)
		{
			Marshal.FreeHGlobal(m_kProgressiveUnzipStreamPointer);
			m_kProgressiveUnzipStreamPointer = System.IntPtr.Zero;
		}
		
		ZLib_ProgressiveUnGZipEnd();
	}
	
	
	/// <summary>
	/// Returns 0 when the native call reports no handle bytes. Otherwise the iResult bytes at the
	/// returned address become the handle that every other zip method takes.
	/// </summary>
	public long OpenZipFile(string strFilePath, string strPassword)
	{
		System.IntPtr pOutMemPointer = System.IntPtr.Zero;
		int iResult = -1;
		ZLib_OpenZipFile(strFilePath, strPassword, out pOutMemPointer, out iResult);
		
		// Convert returned handle from pointer to long
		long iRetHandle = 0;
		if(iResult > 0)
		{
			// Copies into the shared 8-byte buffer, so iResult must not exceed 8.
			Marshal.Copy(pOutMemPointer, m_kZipFileHandleBuf, 0, iResult);
			iRetHandle = CaletyUtils.ConvertBytesToLong(m_kZipFileHandleBuf, iResult);
		}
		return iRetHandle;
	}
	
	/// <summary>
	/// Stores the parsed state for the first entry under this handle and returns that same stored
	/// object.
	/// </summary>
	public ZipEntryOp ZipFileMoveToFirstEntry(long iZipFileHandle)
	{
		byte[] pFileHandle = CaletyUtils.ConvertLongToBytes(iZipFileHandle);
		
		System.IntPtr pRetStringPointer = ZLib_ZipFileMoveToFirstEntry(pFileHandle);
		
		string pFileInfoString = Marshal.PtrToStringAnsi(pRetStringPointer);
		
		ProcessZipCurrentFileInfoJSONInternal(iZipFileHandle, pFileInfoString);
		
		return m_kZipCurrentFileOp[iZipFileHandle];
	}
	
	/// <summary>
	/// Same flow as ZipFileMoveToFirstEntry, for the following entry.
	/// </summary>
	public ZipEntryOp ZipFileMoveToNextEntry(long iZipFileHandle)
	{
		byte[] pFileHandle = CaletyUtils.ConvertLongToBytes(iZipFileHandle);
		
		System.IntPtr pRetStringPointer = ZLib_ZipFileMoveToNextEntry(pFileHandle);
		string pFileInfoString = Marshal.PtrToStringAnsi(pRetStringPointer);
		ProcessZipCurrentFileInfoJSONInternal(iZipFileHandle, pFileInfoString);
		
		return m_kZipCurrentFileOp[iZipFileHandle];
	}
	
	/// <summary>
	/// Same flow for a named entry; the native result string "Z_NOT_FOUND" maps to Z_ZIP_NOT_FOUND.
	/// </summary>
	public ZipEntryOp ZipFileLocateEntry(long iZipFileHandle, string strFileName)
	{
		byte[] pFileHandle = CaletyUtils.ConvertLongToBytes(iZipFileHandle);
		
		System.IntPtr pRetStringPointer = ZLib_ZipFileLocateEntry(pFileHandle, strFileName);
		string pFileInfoString = Marshal.PtrToStringAnsi(pRetStringPointer);
		ProcessZipCurrentFileInfoJSONInternal(iZipFileHandle, pFileInfoString);
		
		return m_kZipCurrentFileOp[iZipFileHandle];
	}
	
	/// <summary>
	/// Reads the stored state only, and throws KeyNotFoundException if no Move or Locate call has
	/// run for this handle since it was opened.
	/// </summary>
	public ZipEntryOp ZipGetCurrentFileInfo(long iZipFileHandle)
	{
		return m_kZipCurrentFileOp[iZipFileHandle];
	}
	
	/// <summary>
	/// Reads the entry chosen by the last Move or Locate call, capped at its uncompressed size.
	/// Returns null when that call left no file info or the native side returns no bytes.
	/// </summary>
	public byte[] ZipReadCurrentEntry(long iZipFileHandle)
	{
		byte[] pRetBytes = null;
		
		System.IntPtr pReturnStreamPointer = System.IntPtr.Zero;
		int iReturnStreamSize = -1;

		// An unknown handle throws KeyNotFoundException here rather than returning null.
		ZipEntryOp pCurrOp = m_kZipCurrentFileOp[iZipFileHandle];
		if((pCurrOp!=null) && (pCurrOp.m_kFileInfo!=null))
		{	
			byte[] pFileHandle = CaletyUtils.ConvertLongToBytes(iZipFileHandle);
			
			ZLib_ZipReadCurrentEntry(pFileHandle, pCurrOp.m_kFileInfo.m_kUncompressedSize, out pReturnStreamPointer, out iReturnStreamSize);
			if(iReturnStreamSize > 0)
			{
				pRetBytes = new byte[iReturnStreamSize];
				Marshal.Copy(pReturnStreamPointer, pRetBytes, 0, iReturnStreamSize);
				ZLib_ZipFreeLastStreamResult();
			}
			else
			{
				// A non-positive size is logged as if it were a zlib code, so -3 logs Z_DATA_ERROR
				// and 0 logs Z_OK.
				Debug.Log("ZLIB ERROR: "+(ConvertIntToZLibResult(iReturnStreamSize)).ToString());
			}
			
		}
		return pRetBytes;
	}
	
	/// <summary>
	/// After this, ZipGetCurrentFileInfo and ZipReadCurrentEntry for this handle throw
	/// KeyNotFoundException.
	/// </summary>
	public void CloseZipFile(long iZipFileHandle)
	{
		byte[] pFileHandle = CaletyUtils.ConvertLongToBytes(iZipFileHandle);
		
		ZLib_CloseZipFile(pFileHandle);
		
		m_kZipCurrentFileOp.Remove(iZipFileHandle);
	}
	
	#endregion
	
	
	
	// Use this for initialization
	void Awake () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
