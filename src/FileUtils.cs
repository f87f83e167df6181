/*
 * Wraps file access under Application.persistentDataPath: each method appends the given relative
 * path to it after a slash. The open and create methods first make any missing parent folders.
 * Reading a missing file gives null instead of throwing, while writing creates or truncates the
 * file. The class also holds a name:value lookup over string arrays and gzip helpers that call
 * ZLibManager's shared instance in the order start, next, end.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

// Provides methods to read and write to files
public class FileUtils
{
	public enum FileMode
	{
		E_FILE_READ = 0,
		E_FILE_WRITE,
	};

	public static FileStream OpenBinaryFileInDeviceStorage( string strFilePath, FileMode eMode, string strForceProjectFolder = "")
	{		
		// Plain concatenation, so strFilePath must be relative: "save/a.bin" becomes
		// persistentDataPath/save/a.bin.
		string strPath = Application.persistentDataPath + "/" + strFilePath;
	
		Debug.Log("OpenFileInDeviceStorage "+eMode+": "+strPath);
		string strDirPath = Path.GetDirectoryName(strPath);
		// CreateDirectory leaves an existing folder as it is, so even read mode creates the parent
		// folders.
		if (strDirPath.Length > 0)
		{
			// Create directories as needed
			Directory.CreateDirectory(strDirPath);
		}

		// Stays null for a missing file in read mode or for any mode value not handled, so callers
		// must check for null.
		FileStream kStream = null;

		// Open file in the requested mode
		if (eMode == FileMode.E_FILE_READ)
		{
			if (File.Exists(strPath))
			{
				kStream = File.OpenRead(strPath);
			}				
		}
		else if (eMode == FileMode.E_FILE_WRITE)
		{	
			// Open for write. Create file if it does not exist and trunc file if it exists
			kStream = File.Create(strPath);
				
		}
			
		return kStream;		
	}

	public static StreamReader OpenTextFileInDeviceStorage( string strFilePath, string strForceProjectFolder = "")
	{		
		string strPath = Application.persistentDataPath + "/" + strFilePath;
	

		string strDirPath = Path.GetDirectoryName(strPath);
		if (strDirPath.Length > 0)
		{
			// Create directories as needed
			Directory.CreateDirectory(strDirPath);
		}

		StreamReader kStream = null;

		// Open file in read mode if it exists
		if (File.Exists(strPath))
		{
			kStream = File.OpenText(strPath);
		}				
			
		return kStream;		
	}

	/// <summary>
	/// strFinalPath receives the full path that was opened, so the caller can refer to the file
	/// later.
	/// </summary>
	public static StreamWriter CreateTextFileInDeviceStorage( string strFilePath, ref string strFinalPath, string strForceProjectFolder = "")
	{		
		strFinalPath = Application.persistentDataPath + "/" + strFilePath;
		
		string strDirPath = Path.GetDirectoryName(strFinalPath);
		
		if (strDirPath.Length > 0)
		{
			// Create directories as needed
			Directory.CreateDirectory(strDirPath);
		}
		
		StreamWriter kStream = null;

		// File.CreateText overwrites an existing file.
		kStream = File.CreateText(strFinalPath);		

		return kStream;		
	}

	public static void GetFilesInDeviceStorage(string strFilePath, ref List<FileInfo> kFiles, string strForceProjectFolder = "")
	{
		string strPath = string.Empty;	
		
		strPath = Application.persistentDataPath + "/" + strFilePath;
		
		DirectoryInfo kDirectory = new DirectoryInfo(strPath);
		
		// A missing folder leaves kFiles unchanged. Only files directly in the folder are
		// appended, not those in subfolders.
		if (kDirectory.Exists == true)
		{
			FileInfo[] akFiles;
			akFiles = kDirectory.GetFiles();
			
			if (akFiles != null)
			{
				// add files in this folder
				kFiles.AddRange(akFiles);
			}
		}
	}

	public static void GetDirectoriesInDeviceStorage(string strPath, ref List<DirectoryInfo> kDirectories, string strForceProjectFolder = "")
	{
		string strCompletePath = string.Empty;		

		strCompletePath = Application.persistentDataPath + "/" + strPath;
		
		DirectoryInfo kDirectory = new DirectoryInfo(strCompletePath);
		
		// Only immediate subfolders are appended, and only when the folder exists.
		if (kDirectory.Exists == true)
		{
			DirectoryInfo[] akDirectories;
			akDirectories = kDirectory.GetDirectories();
			
			if (akDirectories != null)
			{
				// add directories in this folder
				kDirectories.AddRange(akDirectories);
			}			
		}
	}

	public static void RenameFileInDeviceStorage(string strFilePathOrig, string strFilePathDest, string strForceProjectFolder = "")
	{
		string strCompletePathOrig = string.Empty;
		string strCompletePathDest = string.Empty;		
		
		strCompletePathOrig = Application.persistentDataPath + "/" + strFilePathOrig;
		strCompletePathDest = Application.persistentDataPath + "/" + strFilePathDest;
	
			
		Debug.Log("replace "+strCompletePathOrig + "   with   " + strCompletePathDest);
		// File.Move throws if the source is missing or the destination already exists. Nothing
		// here catches it.
		File.Move(strCompletePathOrig, strCompletePathDest);	
	}

	public static void RemoveFileInDeviceStorage(string strFilePath, string strForceProjectFolder = "")
	{
		string strCompletePath = string.Empty;
		
		strCompletePath = Application.persistentDataPath + "/" + strFilePath;
		
		
		Debug.Log("removing "+strFilePath + "   with   " + strCompletePath);
		File.Delete(strCompletePath);
	}

    public static void RemoveDirectoryInDeviceStorage(string strDirectoryPath, string strForceProjectFolder = "")
    {
        string strCompleteDirectory = string.Empty;
        string strDataPath = string.Empty;

        strDataPath = Application.persistentDataPath + "/";

        strCompleteDirectory = strDataPath + strDirectoryPath;

        // Deletes bottom-up: first the files, then each subfolder recursively, then this folder.
        // Directory.Delete without recursion needs the folder to be empty.
        if (Directory.Exists(strCompleteDirectory))
        {
            Debug.Log("removing " + strDirectoryPath + "   with   " + strCompleteDirectory);
            string[] files = Directory.GetFiles(strCompleteDirectory);
            string[] directories = Directory.GetDirectories(strCompleteDirectory);

            foreach (string file in files)
            {
                // Clears attributes such as read-only, which would otherwise make File.Delete
                // fail.
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }

            foreach (string directory in directories)
            {
                string auxDir = directory;
                // Strips the data path prefix to get back a relative path, because the recursive
                // call adds it again. For example, persistentDataPath/a/b becomes a/b.
                auxDir = auxDir.Replace(strDataPath, string.Empty);
                RemoveDirectoryInDeviceStorage(auxDir, strForceProjectFolder);
            }

            Directory.Delete(strCompleteDirectory);
        }
    }

	#region PUBLIC: 	Get Path

    public static string GetDeviceStoragePath(string strDirectoryPath, string strForceProjectFolder = "")
    {
        string strCompletePath = string.Empty;

        strCompletePath = Application.persistentDataPath + "/" + strDirectoryPath;

        return strCompletePath;
    }

	#endregion


    /// <summary>
    /// Returns the value of the first name:value entry whose name matches. Entries without exactly
    /// one colon are skipped. For example, {"dmg:5","speed:2"} with "speed" gives "2"; with no
    /// match the result is an empty string.
    /// </summary>
    public static string getParam( string[] _skillParams, string _paramName)
    {
        for( int i = 0 ; i < _skillParams.Length ; ++i )
        {
            string[] tokens = _skillParams[i].Split(':');
                
            if( tokens.Length == 2 && tokens[0] == _paramName )
                return tokens[1];
        }

        return string.Empty;
    }


	public static byte[] Zip( ref byte[] byteArray)
	{ 	
		MemoryStream kMemoryStream = new MemoryStream();	

		ZLibManager.SharedInstance.ProgressiveGZipStart(ref byteArray );
		
		int iTotalBytes =0;
		// Takes a single chunk from ProgressiveGZipNext. A null or empty chunk gives an empty
		// array.
		byte[] byteOut = ZLibManager.SharedInstance.ProgressiveGZipNext();
		if( byteOut != null )
		{	iTotalBytes = byteOut.Length;
		}
		
		if( iTotalBytes > 0 )
		{
			kMemoryStream.Write( byteOut , 0 , byteOut.Length );			
		}
		
		// Start, Next and End are called in that order on the shared instance.
		ZLibManager.SharedInstance.ProgressiveGZipEnd();
		
		return kMemoryStream.ToArray();
	}

	public static byte[] UnZip(ref byte[] byteArray)
	{ 
		MemoryStream kMemoryStream = new MemoryStream();		

		ZLibManager.SharedInstance.ProgressiveUnGZipStart(ref byteArray );
	
		int iTotalBytes=0;
		
		// Pulls chunks until Next returns null or an empty array, appending each non-empty chunk
		// to the stream.
		do
		{
			iTotalBytes=0;			
			byte[] byteOut = ZLibManager.SharedInstance.ProgressiveUnGZipNext();
			
			if( byteOut != null ) iTotalBytes = byteOut.Length;
					
			if( iTotalBytes > 0 )
			{
				kMemoryStream.Write( byteOut , 0 , byteOut.Length );				
			}
			
		}while( (iTotalBytes > 0)  ) ;
		ZLibManager.SharedInstance.ProgressiveUnGZipEnd();
		
		return kMemoryStream.ToArray();
	}
}
