/*
 * Patches text assets loaded from Unity Resources with line-level deltas fetched from a server.
 * Initialise parses a bundled assets LUT into local version data and asks the server for its LUT.
 * When the reply's release matches the local one, the missing delta zips are downloaded into
 * device storage, unless a marker file shows they are already there. Download callbacks only raise
 * flags; Update then writes the marker, unpacks each zip into per-version lists of line modifiers
 * and notifies the listener, in that order. ProcessContentDeltasForFile later applies those
 * modifiers, version by version, to a loaded asset and checks the result against the server CRC.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using SimpleJSON;

public class ContentDeltaManager : MonoBehaviour
{
	/// <summary>
	/// Receives the manager's initialisation and download-complete events; the bodies are empty so
	/// a subclass overrides only the events it needs.
	/// </summary>
	public class ContentDeltaListener
	{
        public ContentDeltaListener()
        {
        }

        public virtual void onContentDeltaInitialised( bool bWasSuccessful ) {}
        public virtual void onContentDeltaAllDownloaded( bool bWasSuccessful ) {}
	}

	/// <summary>
	/// Status handed back by ProcessContentDeltasForFile: OK also covers files with no deltas,
	/// NOT_READY means initialisation or download has not finished, CRC_ISSUE means the patched
	/// text failed the server CRC, PASSWORD_ISSUE means a zip entry could not be read, and ERROR
	/// means the asset was not found.
	/// </summary>
	public enum eDeltaContentResult
	{
		E_DELTA_CONTENT_OK,
		E_DELTA_CONTENT_NOT_READY,
		E_DELTA_CONTENT_CRC_ISSUE,
		E_DELTA_CONTENT_PASSWORD_ISSUE,
		E_DELTA_CONTENT_ERROR,
		E_DELTA_CONTENT_UNKNOWN,
	};

	/// <summary>
	/// Version data read from an assets LUT by ProcessDeltaData, for both the bundled copy and the
	/// server reply; a local m_iDeltasVersion of 0 selects the complete dc_ archive instead of
	/// per-version fragments.
	/// </summary>
	private class ContentDeltaData
	{
		public string m_strURLBase;
		public int m_iDeltasVersion;
		public int m_iRevisionVersion;
		public string m_iReleaseVersion;
		/// <summary>
		/// Keyed by asset filename without extension, so it matches the names produced for delta
		/// entries and Resources paths.
		/// </summary>
		public Dictionary<string, long> m_kAssetCRCs;

		public ContentDeltaData()
		{
			m_strURLBase = string.Empty;
			m_iDeltasVersion = 0;
			m_iRevisionVersion = 0;
			m_iReleaseVersion = string.Empty;
			m_kAssetCRCs = new Dictionary<string, long>();
		}
	}

	/// <summary>
	/// Line modifiers parsed from one entry of a delta zip, aimed at the asset whose extensionless
	/// filename is m_strContentFilename.
	/// </summary>
	public class DeltaFilesInfo
	{
		public enum eLineModifierType
		{
			E_LINE_MODIFIER_CHANGE,
			E_LINE_MODIFIER_INSERT,
			E_LINE_MODIFIER_UNKNOWN,
		}

		public class DeltaLineModifier
		{
			public eLineModifierType m_eLineModifierType;
			/// <summary>
			/// Zero-based index into the original text's lines, with empty lines counted even
			/// though they are not written out.
			/// </summary>
			public int m_iLineToModify;
			public string m_strLineContent;
			/// <summary>
			/// Stops a modifier from applying twice while the same line is processed again; cleared
			/// at the start of every ProcessDeltaModifiers call.
			/// </summary>
			public bool m_bProcessed;

			public DeltaLineModifier()
			{
				m_eLineModifierType = eLineModifierType.E_LINE_MODIFIER_UNKNOWN;
				m_iLineToModify = -1;
				m_strLineContent = string.Empty;
				m_bProcessed = false;
			}
		}

		public string m_strContentFilename;
		public List<DeltaLineModifier> m_kContentLineModifiers;

		public DeltaFilesInfo()
		{
			m_kContentLineModifiers = new List<DeltaLineModifier>();
		}

		/// <summary>
		/// Rebuilds the text line by line, joining lines with Environment.NewLine, and applies at
		/// most one modifier per pass over a line, re-running the same line when another modifier
		/// for it follows.
		/// </summary>
		public void ProcessDeltaModifiers( string strOriginalContent, out string strOutContent )
		{
			strOutContent = string.Empty;
			// Resetting lets the same parsed delta be applied again on a later load of the asset.
			for( int iReset = 0 ; iReset < m_kContentLineModifiers.Count ; iReset++ )
			{
				m_kContentLineModifiers[ iReset ].m_bProcessed = false;
			}
			StringReader kStringReader = new StringReader( strOriginalContent );
			
			bool bProcessingAgain = false;
			bool bFirstLine = true;
			int iLineCounter = 0;
			string strLine = string.Empty;
			// The loop makes one last pass with a null line, so modifiers aimed at an index at or
			// past the end of the text are never applied.
			while( strLine != null )
			{
				// While bProcessingAgain is set, the same original line is reused and the counter
				// stays put, so the next unprocessed modifier for that index gets its turn.
				if( !bProcessingAgain )
				{
					strLine = kStringReader.ReadLine();
				}
				bProcessingAgain = false;

				// Empty lines are dropped but still counted: for "a", "", "b" the line "b" has
				// index 2 and the output is "a", NewLine, "b".
				if( strLine != null && strLine.Length > 0 )
				{
					if( !bFirstLine )
					{
						strOutContent += Environment.NewLine;
					}

					bool bNeedToInsertNewLine = false;
					bool bLineInserted = false;
					// Modifiers are searched in list order and only the first unprocessed one
					// matching the current index is used in this pass.
					for( int iModifier = 0 ; iModifier < m_kContentLineModifiers.Count ; iModifier++ )
					{
						if( m_kContentLineModifiers[ iModifier ].m_iLineToModify == iLineCounter &&
						    !m_kContentLineModifiers[ iModifier ].m_bProcessed )
						{
							m_kContentLineModifiers[ iModifier ].m_bProcessed = true;
							strOutContent += m_kContentLineModifiers[ iModifier ].m_strLineContent;
							bLineInserted = true;

							if( m_kContentLineModifiers[ iModifier ].m_eLineModifierType == eLineModifierType.E_LINE_MODIFIER_INSERT )
							{
								bNeedToInsertNewLine = true;

								// Only the neighbour at iModifier + 1 is checked, so modifiers for
								// one line must be adjacent in the list. For [I|2|x, I|2|y] on "c"
								// the result is "x", "y", "c"; a same-line modifier placed further
								// away is skipped once the counter has moved on.
								if( ( iModifier + 1 ) < m_kContentLineModifiers.Count &&
								    m_kContentLineModifiers[ iModifier + 1 ].m_iLineToModify == iLineCounter )
								{
									if( m_kContentLineModifiers[ iModifier + 1 ].m_eLineModifierType == eLineModifierType.E_LINE_MODIFIER_CHANGE )
									{
										// If the item is replacing the same line just modified, do not insert the new line
										bNeedToInsertNewLine = false;
										bProcessingAgain = true;
									}
									else if( m_kContentLineModifiers[ iModifier + 1 ].m_eLineModifierType == eLineModifierType.E_LINE_MODIFIER_INSERT )
									{
										// If the item is inserting a different line in the same position, do not insert the new line
										bNeedToInsertNewLine = false;
										bProcessingAgain = true;
									}
								}
							}
							else if( m_kContentLineModifiers[ iModifier ].m_eLineModifierType == eLineModifierType.E_LINE_MODIFIER_CHANGE )
							{
								// A CHANGE writes its content in place of the original line; when
								// the next modifier is an INSERT for the same index, the line is
								// processed again so that insert also applies.
								if( ( iModifier + 1 ) < m_kContentLineModifiers.Count &&
								    m_kContentLineModifiers[ iModifier + 1 ].m_eLineModifierType == eLineModifierType.E_LINE_MODIFIER_INSERT &&
								    m_kContentLineModifiers[ iModifier + 1 ].m_iLineToModify == iLineCounter ) // If the item is inserting a line in the same position as this one, do not insert the new line
								{
									bProcessingAgain = true;
								}
							}

							break;
						}
					}

					// The original line is written when no modifier matched, or after an INSERT
					// with no same-line follower. For "a", "b", "c" with [U|1|B, I|2|x], the lines
					// come out as "a", "B", "x", "c".
					if( !bLineInserted || bNeedToInsertNewLine )
					{
						if( bNeedToInsertNewLine )
						{
							strOutContent += Environment.NewLine;
						}

						strOutContent += strLine;
					}

					bFirstLine = false;
				}

				if( !bProcessingAgain )
				{
					iLineCounter++;
				}
			}
		}

		public void AddLineModifier( string strLineModifier )
		{
			DeltaLineModifier kLineModifier = new DeltaLineModifier();

			string strLineModifierWithoutPrefix = string.Empty;
			if( strLineModifier.StartsWith( CONTENT_DELTA_LINE_MODIFIER_CHANGE ) )
			{
				strLineModifierWithoutPrefix = strLineModifier.Replace( CONTENT_DELTA_LINE_MODIFIER_CHANGE, string.Empty );
				kLineModifier.m_eLineModifierType = eLineModifierType.E_LINE_MODIFIER_CHANGE;
			}
			else if( strLineModifier.StartsWith( CONTENT_DELTA_LINE_MODIFIER_INSERT ) )
			{
				strLineModifierWithoutPrefix = strLineModifier.Replace( CONTENT_DELTA_LINE_MODIFIER_INSERT, string.Empty );
				kLineModifier.m_eLineModifierType = eLineModifierType.E_LINE_MODIFIER_INSERT;
			}

			// An unknown prefix leaves this string empty, which skips the line.
			if( strLineModifierWithoutPrefix.Length > 0 )
			{
				int iIndexOfSeparator = strLineModifierWithoutPrefix.IndexOf( "|" );
				if( iIndexOfSeparator != -1 )
				{
					string strLineToModify = strLineModifierWithoutPrefix.Substring( 0, iIndexOfSeparator );
					if( strLineToModify != null && strLineToModify.Length > 0 )
					{
						int iLineToModify = -1;
						if( int.TryParse( strLineToModify, out iLineToModify ) )
						{
							kLineModifier.m_iLineToModify = iLineToModify;
							kLineModifier.m_strLineContent = strLineModifierWithoutPrefix.Substring( iIndexOfSeparator + 1, strLineModifierWithoutPrefix.Length - iIndexOfSeparator - 1 );
							m_kContentLineModifiers.Add( kLineModifier );
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Holds a processed result so the next call for the same path returns it without reloading;
	/// the entry is removed when it is used.
	/// </summary>
	private class CachedDeltaContentResult
	{
		public string m_strOriginalContent;
		public string m_strDeltaProcessedContent;

		public CachedDeltaContentResult()
		{

		}
	}

	/// <summary>
	/// Server command sent by RequestAssetsLUT; its replies are routed to OnContentDeltaResponse by
	/// the registration in Initialise.
	/// </summary>
	private const string CONTENT_DELTA_ENDPOINT = "/assetsLUT";
	/// <summary>
	/// Downloads go under deltaContent/&lt;client build version&gt;/&lt;server deltas version&gt;/,
	/// which holds the zips and the marker file named below.
	/// </summary>
	private const string CONTENT_DELTA_DOWNLOAD_FOLDER = "deltaContent";
	private const string CONTENT_DELTA_DOWNLOADED_FILE = "deltaFilesDownloaded.0";
	/// <summary>
	/// dc_&lt;version&gt;.zip is the complete archive used when the local deltas version is 0;
	/// d_&lt;version&gt;.zip holds one version's fragment.
	/// </summary>
	private const string CONTENT_DELTA_COMPLETE_PREFIX = "dc_";
	private const string CONTENT_DELTA_FRAGMENT_PREFIX = "d_";
	/// <summary>
	/// Prefixes that start each line of a delta entry and choose CHANGE or INSERT.
	/// </summary>
	private const string CONTENT_DELTA_LINE_MODIFIER_CHANGE = "U|";
	private const string CONTENT_DELTA_LINE_MODIFIER_INSERT = "I|";
	private static ContentDeltaManager s_pInstance;

	private ContentDeltaManager.ContentDeltaListener m_kContentDeltaListener;
	private ContentDeltaData m_kLocalDeltaData;
	private ContentDeltaData m_kServerDeltaData;
	/// <summary>
	/// These two flags are raised by download callbacks and consumed by Update, which performs the
	/// work and clears them.
	/// </summary>
	private bool m_bCanCreateDummyDownloadedFile;
	private bool m_bCanProcessAndPrepareDownloadedFiles;
	/// <summary>
	/// One-shot cache filled only when a caller asks for it in ProcessContentDeltasForFile.
	/// </summary>
	private Dictionary<string, CachedDeltaContentResult> m_kCachedDeltaContentResults = new Dictionary<string, CachedDeltaContentResult>();
	/// <summary>
	/// Parsed modifiers per deltas version; created in Initialise, which must therefore run before
	/// any zip is unpacked.
	/// </summary>
	private Dictionary<int, List<DeltaFilesInfo>> m_kDeltaFilesByVersion;
	private string m_strDeltaFilesPassword = string.Empty;
	/// <summary>
	/// Versions whose zip opened, in ascending order; only these are applied to assets, and the
	/// list is emptied when any fragment fails to open.
	/// </summary>
	private List<int> m_kDeltaVersionsToProcess = new List<int>();
	private bool m_bInitialised;
	/// <summary>
	/// Both of these are raised only when a listener is set, so without a listener
	/// AreContentDeltasDownloadedAndReady stays false.
	/// </summary>
	private bool m_bAllContentDeltasAreDownloaded;
	private bool m_bNeedToNotifyAllContentDeltasAreDownloaded;
	/// <summary>
	/// Raised when a zip entry's bytes cannot be read; from then on assets are returned without
	/// deltas.
	/// </summary>
	private bool m_bPasswordCompressionFailed = false;

	public static ContentDeltaManager SharedInstance
	{
		get
		{
			// The component is created on first access and reused afterwards.
			if( s_pInstance == null )
			{
				s_pInstance = GameContext.AddMainComponent<ContentDeltaManager>();
			}
			return s_pInstance;
		}
	}

	/// <summary>
	/// Handles replies to the assets LUT command; codes other than 200 and 500 cause no callback,
	/// and every reply is reported as handled by returning true.
	/// </summary>
	private bool OnContentDeltaResponse( string strResponse, string strCmd, int iResponseCode )
	{
		JSONNode kJSON = SimpleJSON.JSON.Parse( strResponse );
		
		// A reply that does not parse as JSON produces no listener callback.
		if( kJSON != null )
		{
			switch( iResponseCode )
			{
				case 200:
					m_kServerDeltaData = ProcessDeltaData( ref kJSON, true );
					
					// On a release mismatch no deltas are fetched and the manager never becomes
					// initialised, so ProcessContentDeltasForFile keeps returning NOT_READY.
					if( m_kLocalDeltaData.m_iReleaseVersion.CompareTo( m_kServerDeltaData.m_iReleaseVersion ) == 0 )
					{
						if( m_kContentDeltaListener != null )
						{
							m_kContentDeltaListener.onContentDeltaInitialised( true );
						}

						CheckAndDownloadAllDeltaContent();
					}
					else
					{
						if( m_kContentDeltaListener != null )
						{
							m_kContentDeltaListener.onContentDeltaInitialised( false );
							m_kContentDeltaListener.onContentDeltaAllDownloaded( false );
						}
					}
					break;

				case 500:
					{
						if( m_kContentDeltaListener != null )
						{
							m_kContentDeltaListener.onContentDeltaInitialised( false );
							m_kContentDeltaListener.onContentDeltaAllDownloaded( false );
						}
					}
					break;
			}
		}
		
		return true;
	}

	/// <summary>
	/// Builds version data from a LUT; fields that are missing or not numeric keep their defaults
	/// of 0 or an empty string.
	/// </summary>
	private ContentDeltaData ProcessDeltaData( ref JSONNode kAssetsDataJSON, bool crc )
	{
		ContentDeltaData kContentDeltaData = new ContentDeltaData();

		if( kAssetsDataJSON.ContainsKey( "urlBase") )
		{
			kContentDeltaData.m_strURLBase = ( string )kAssetsDataJSON[ "urlBase"];
			// The base URL is passed through ServerManager before being stored.
			kContentDeltaData.m_strURLBase = ServerManager.SharedInstance.ProcessURLWithHTTPS( kContentDeltaData.m_strURLBase );
		}

		if( kAssetsDataJSON.ContainsKey( "deltas" ) )
		{
			int iDeltas = 0;
			if( int.TryParse( ( string )kAssetsDataJSON[ "deltas" ], out iDeltas ) )
			{
				kContentDeltaData.m_iDeltasVersion = iDeltas;
			}
		}

		if( kAssetsDataJSON.ContainsKey( "revision" ) )
		{
			int iRevision = 0;
			if( int.TryParse( ( string )kAssetsDataJSON[ "revision" ], out iRevision ) )
			{
				kContentDeltaData.m_iRevisionVersion = iRevision;
			}
		}

		if( kAssetsDataJSON.ContainsKey( "release" ) )
		{
			kContentDeltaData.m_iReleaseVersion = ( string )kAssetsDataJSON[ "release" ];
		}

		if( kAssetsDataJSON.ContainsKey( "assets" ) )
		{
			JSONClass kAssetsRootJSON = ( JSONClass )kAssetsDataJSON[ "assets" ];
			if( kAssetsRootJSON != null )
			{
				ArrayList keys = kAssetsRootJSON.GetKeys();
				for( int iKey = 0 ; iKey < keys.Count ; iKey++ )
				{
					string strKey = ( string )keys[ iKey ];
					// Keys are reduced to the extensionless filename, so "data/items.json" is
					// stored as "items"; when two keys reduce to the same name, the first one
					// wins.
					string strAssetFilenameWithoutExtension = Path.GetFileNameWithoutExtension( strKey );
					if( !kContentDeltaData.m_kAssetCRCs.ContainsKey( strAssetFilenameWithoutExtension ) )
					{
						kContentDeltaData.m_kAssetCRCs[ strAssetFilenameWithoutExtension ] = kAssetsRootJSON[ strKey ].AsLong;
					}
				}
			}
		}

		return kContentDeltaData;
	}

	/// <summary>
	/// Completion callback for both the single-file and the bunch downloads; the work it triggers
	/// is deferred to Update.
	/// </summary>
	private void OnDownloadedFile( bool bDownloadFailed, string strFilename, long iFileSize )
	{
		Debug.Log( "OnDownloadedFile failed: " + bDownloadFailed + "   File: " + strFilename + "   Size: " + iFileSize );

		// Only a successful download leads to writing the marker and unpacking the zips.
		if( !bDownloadFailed )
		{
			m_bCanCreateDummyDownloadedFile = true;
			m_bCanProcessAndPrepareDownloadedFiles = true;
		}

		// The notification flags are raised whether or not the download failed, and Update then
		// reports true to the listener.
		if( m_kContentDeltaListener != null )
		{
			m_bAllContentDeltasAreDownloaded = true;
			m_bNeedToNotifyAllContentDeltasAreDownloaded = true;
		}
	}

	/// <summary>
	/// Returns true whenever the zip opens, even if entries cannot be read; those set the password
	/// flag instead. Each entry with data becomes one DeltaFilesInfo under iDeltaVersion.
	/// </summary>
	private bool ProcessAndPrepareDownloadedFile( string strFilePath, int iDeltaVersion )
	{
		long iZipReader = ZLibManager.SharedInstance.OpenZipFile( strFilePath, m_strDeltaFilesPassword );
		if( iZipReader != 0 )
		{
			ZLibManager.ZipEntryOp kEntryOperation = ZLibManager.SharedInstance.ZipFileMoveToFirstEntry( iZipReader );
			// An archive with no entries adds no list for the version but still counts as
			// processed.
			if( kEntryOperation.m_eOpResult != ZLibManager.eZipResult.Z_ZIP_EOF )
			{
				if( !m_kDeltaFilesByVersion.ContainsKey( iDeltaVersion ) )
				{
					m_kDeltaFilesByVersion[ iDeltaVersion ] = new List<DeltaFilesInfo>();
				}

				ZLibManager.eZipResult eZipResult = ZLibManager.eZipResult.Z_ZIP_OK;
				while( eZipResult == ZLibManager.eZipResult.Z_ZIP_OK )
				{
					// Try to read file only if the file is not empty
					string strFilenameWithExtension = kEntryOperation.m_kFileInfo.m_strFileName;
					// Entries with an uncompressed size of 0 are skipped.
					if( kEntryOperation.m_kFileInfo.m_kUncompressedSize > 0 )
					{
						// The entry name is mapped back to its asset name: at version 3,
						// "items_delta_3.txt" becomes "items.txt" and then "items".
						strFilenameWithExtension = strFilenameWithExtension.Replace( "_delta_" + iDeltaVersion, string.Empty );
						strFilenameWithExtension = Path.GetFileNameWithoutExtension( strFilenameWithExtension );

						byte[] arrayBytes = ZLibManager.SharedInstance.ZipReadCurrentEntry( iZipReader );
						if( arrayBytes != null )
						{
							DeltaFilesInfo kDeltaFilesInfo = new DeltaFilesInfo();
							kDeltaFilesInfo.m_strContentFilename = strFilenameWithExtension;

							string strContent = Encoding.UTF8.GetString( arrayBytes );
							StringReader kStringReader = new StringReader( strContent );
							
							string strLine = string.Empty;
							while( strLine != null )
							{
								strLine = kStringReader.ReadLine();
								if( strLine != null && strLine.Length > 0 )
								{
									kDeltaFilesInfo.AddLineModifier( strLine );
								}
							}

							m_kDeltaFilesByVersion[ iDeltaVersion ].Add( kDeltaFilesInfo );
						}
						else
						{
							m_bPasswordCompressionFailed = true;
						}
					}

					kEntryOperation = ZLibManager.SharedInstance.ZipFileMoveToNextEntry( iZipReader );
					eZipResult = kEntryOperation.m_eOpResult;
				}
			}

			ZLibManager.SharedInstance.CloseZipFile( iZipReader );

			return true;
		}

		return false;
	}

	/// <summary>
	/// Unpacks the downloaded zips for every version between the local and the server LUT and
	/// records which versions can be applied.
	/// </summary>
	private void ProcessAndPrepareDownloadedFiles()
	{
		string strDeltasFolder = string.Empty;
		bool bIsInSameDeltaVersion = false;
		CheckDeltaContentFilesAreDownloaded( out strDeltasFolder, out bIsInSameDeltaVersion );
		bool bProcessIssue = false;
		// When local and server deltas versions match there is nothing to unpack, and only the
		// notification flags below are raised.
		if( !bIsInSameDeltaVersion )
		{
			CaletySettings pCaletySettings = ( CaletySettings )Resources.Load( "CaletySettings" );
			if( pCaletySettings != null )
			{
				bool bCompleteDownload = ( m_kLocalDeltaData.m_iDeltasVersion == 0 );

				if( bCompleteDownload )
				{
					string strFilenameDeltaComplete = CONTENT_DELTA_COMPLETE_PREFIX + m_kServerDeltaData.m_iDeltasVersion + ".zip";
					string strDeltaFilePathWithFilename = strDeltasFolder + "/" + strFilenameDeltaComplete;
					if( ProcessAndPrepareDownloadedFile( strDeltaFilePathWithFilename,
					                                     m_kServerDeltaData.m_iDeltasVersion ) )
					{
						m_kDeltaVersionsToProcess.Add( m_kServerDeltaData.m_iDeltasVersion );
					}
					else
					{
						bProcessIssue = true;
					}
				}
				else
				{
					// Fragments are read in ascending order from the server version folder; with
					// local 2 and server 5 these are d_3.zip, d_4.zip and d_5.zip.
					for( int iDeltaVersion = ( m_kLocalDeltaData.m_iDeltasVersion + 1 ) ; iDeltaVersion <= m_kServerDeltaData.m_iDeltasVersion ; iDeltaVersion++ )
					{
						string strFilenameDeltaFragment = CONTENT_DELTA_FRAGMENT_PREFIX + iDeltaVersion + ".zip";
						string strDeltaFilePathWithFilename = strDeltasFolder + "/" + strFilenameDeltaFragment;
						
						if( ProcessAndPrepareDownloadedFile( strDeltaFilePathWithFilename,
						                                     iDeltaVersion ) )
						{
							m_kDeltaVersionsToProcess.Add( iDeltaVersion );
						}
						else
						{
							// One failed fragment empties the list so no version is applied,
							// although modifiers already parsed for earlier versions stay in
							// m_kDeltaFilesByVersion unused.
							m_kDeltaVersionsToProcess.Clear();
							bProcessIssue = true;
							break;
						}	
					}
				}
			}
		}

		// On success the flags are not raised here, because OnDownloadedFile or
		// CheckAndDownloadAllDeltaContent has already raised them.
		if( bIsInSameDeltaVersion || bProcessIssue )
		{
			if( m_kContentDeltaListener != null )
			{
				m_bAllContentDeltasAreDownloaded = true;
				m_bNeedToNotifyAllContentDeltasAreDownloaded = true;
			}
		}
	}

	/// <summary>
	/// Starts downloading when the local files are incomplete; otherwise it marks the manager
	/// initialised and schedules unpacking and notification for Update.
	/// </summary>
	private void CheckAndDownloadAllDeltaContent()
	{
		bool bNeedToDownload = false;
		string strDeltasFolder = string.Empty;
		bool bIsInSameDeltaVersion = false;
		if( !CheckDeltaContentFilesAreDownloaded( out strDeltasFolder, out bIsInSameDeltaVersion ) )
		{
			bNeedToDownload = true;
		}
		else
		{
			// The marker proves the zips are already stored, so they only need unpacking and no
			// download is started.
			if( !bIsInSameDeltaVersion )
			{
				m_bCanProcessAndPrepareDownloadedFiles = true;
			}

			if( m_kContentDeltaListener != null )
			{
				m_bAllContentDeltasAreDownloaded = true;
				m_bNeedToNotifyAllContentDeltasAreDownloaded = true;
			}
			
			m_bInitialised = true;
		}

		if( bNeedToDownload )
		{
			CaletySettings pCaletySettings = ( CaletySettings )Resources.Load( "CaletySettings" );
			if( pCaletySettings != null && m_kLocalDeltaData != null && m_kServerDeltaData != null )
			{
				bool bCompleteDownload = ( m_kLocalDeltaData.m_iDeltasVersion == 0 );

				if( bCompleteDownload )
				{
					// For example, a base URL, build version "1.2" and server version 5 give
					// <urlBase>1.2/5/dc_5.zip.
					string strFilesURLBasePath = ( m_kServerDeltaData.m_strURLBase + pCaletySettings.GetClientBuildVersion() + "/" + m_kServerDeltaData.m_iDeltasVersion + "/" );
					string strDownloadURL;
					
					string strFilenameDeltaComplete = CONTENT_DELTA_COMPLETE_PREFIX + m_kServerDeltaData.m_iDeltasVersion + ".zip";
					
					strDownloadURL = strFilesURLBasePath + strFilenameDeltaComplete;
					string strDownloadedFilePathWithFilename = strDeltasFolder + "/" + strFilenameDeltaComplete;
					NetworkManager.SharedInstance.DownloadFile( strFilenameDeltaComplete,
					                                            strDownloadURL,
					                                            strDownloadedFilePathWithFilename,
					                                            OnDownloadedFile );
				}
				else
				{
					List<string> kDeltaFilesURLSWithFilename = new List<string>();

					// Delta files
					if( m_kLocalDeltaData.m_iDeltasVersion < m_kServerDeltaData.m_iDeltasVersion )
					{
						for( int iDeltaVersion = ( m_kLocalDeltaData.m_iDeltasVersion + 1 ) ; iDeltaVersion <= m_kServerDeltaData.m_iDeltasVersion ; iDeltaVersion++ )
						{
							string strFilesURLBasePath = ( m_kServerDeltaData.m_strURLBase + pCaletySettings.GetClientBuildVersion() + "/" + iDeltaVersion + "/" );
							
							string strFilenameDeltaFragment = CONTENT_DELTA_FRAGMENT_PREFIX + iDeltaVersion + ".zip";
							string strDownloadURL = strFilesURLBasePath + strFilenameDeltaFragment;
							
							kDeltaFilesURLSWithFilename.Add( strDownloadURL );
						}
					}

					if( kDeltaFilesURLSWithFilename.Count > 0 )
					{
						// Every fragment is saved into the server version folder, which is where
						// ProcessAndPrepareDownloadedFiles later looks for it.
						NetworkManager.SharedInstance.DownloadBunchOfFiles( "deltaBunch",
						                                                    ref kDeltaFilesURLSWithFilename,
						                                                    strDeltasFolder,
						                                                    OnDownloadedFile );
					}
					else
					{
						OnDownloadedFile( true, string.Empty, 0 );
					}
				}
			}			
		}
	}

	/// <summary>
	/// Returns true when local and server deltas versions match, or when the marker and every
	/// folder already exist. Otherwise it prepares the folders and returns false, which tells the
	/// caller a download is needed.
	/// </summary>
	private bool CheckDeltaContentFilesAreDownloaded( out string strOutDeltasFolder, out bool bIsInSameDeltaVersion )
	{
		bool bCheckWasOK = true;
		bIsInSameDeltaVersion = false;
		strOutDeltasFolder = string.Empty;

		CaletySettings pCaletySettings = ( CaletySettings )Resources.Load( "CaletySettings" );
		if( pCaletySettings != null )
		{
			if( m_kLocalDeltaData != null && m_kServerDeltaData != null )
			{
				if( m_kLocalDeltaData.m_iDeltasVersion != m_kServerDeltaData.m_iDeltasVersion )
				{
					string strDownloadFolderPath = CONTENT_DELTA_DOWNLOAD_FOLDER;
					string strDownloadFolder = FileUtils.GetDeviceStoragePath( strDownloadFolderPath, CaletyConstants.DESKTOP_DEVICE_STORAGE_PATH_SIMULATED );
					string strDeltasFolderPath = CONTENT_DELTA_DOWNLOAD_FOLDER + "/" + pCaletySettings.GetClientBuildVersion() + "/" + m_kServerDeltaData.m_iDeltasVersion;
					string strDownloadedFile = FileUtils.GetDeviceStoragePath( strDeltasFolderPath + "/" + CONTENT_DELTA_DOWNLOADED_FILE, CaletyConstants.DESKTOP_DEVICE_STORAGE_PATH_SIMULATED );
					
					// Dummy file to track content actually downloaded when save game is OK for downloaded files
					if( !File.Exists( strDownloadedFile ) )
					{
						if( Directory.Exists( strDownloadFolder ) )
						{
							FileUtils.RemoveDirectoryInDeviceStorage( CONTENT_DELTA_DOWNLOAD_FOLDER, CaletyConstants.DESKTOP_DEVICE_STORAGE_PATH_SIMULATED );
						}
						
						bCheckWasOK = false;
					}
					
					// Where we store deltas content
					if( !Directory.Exists( strDownloadFolder ) )
					{
						Directory.CreateDirectory( strDownloadFolder );
						bCheckWasOK = false;
					}

					// Client version target folder
					string strClientVersionFolder = FileUtils.GetDeviceStoragePath( strDownloadFolderPath + "/" + pCaletySettings.GetClientBuildVersion() , CaletyConstants.DESKTOP_DEVICE_STORAGE_PATH_SIMULATED );
					if( !Directory.Exists( strClientVersionFolder ) )
					{
						Directory.CreateDirectory( strClientVersionFolder );
						bCheckWasOK = false;
					}

					// The deltas of the current deltas version
					string strDeltasFolder = FileUtils.GetDeviceStoragePath( strDownloadFolderPath + "/" + pCaletySettings.GetClientBuildVersion() + "/" + m_kServerDeltaData.m_iDeltasVersion, CaletyConstants.DESKTOP_DEVICE_STORAGE_PATH_SIMULATED );
					// The folder is only given here, so it stays empty when the versions match.
					strOutDeltasFolder = strDeltasFolder;
					if( !Directory.Exists( strDeltasFolder ) )
					{
						Directory.CreateDirectory( strDeltasFolder );
						bCheckWasOK = false;
					}
				}
				else
				{
					bIsInSameDeltaVersion = true;
				}
			}
			else
			{
				bCheckWasOK = false;
			}
		}
		else
		{
			bCheckWasOK = false;
		}

		return bCheckWasOK;
	}

	private void RequestAssetsLUT()
	{
		// Request for assets LUT
		ServerManager.SharedInstance.SendCommand( CONTENT_DELTA_ENDPOINT );
	}

	public ContentDeltaManager()
	{

	}

	/// <summary>
	/// Must run before the server reply arrives: it creates m_kDeltaFilesByVersion, stores the zip
	/// password and loads the bundled LUT, which has to exist as a TextAsset.
	/// </summary>
	public void Initialise( string strAssetsLUTFilenamePath, string strDeltaFilesPassword = "" )
	{
		m_kDeltaFilesByVersion = new Dictionary<int, List<DeltaFilesInfo>>();
		m_strDeltaFilesPassword = strDeltaFilesPassword;
		TextAsset kAssetsLUTTextAsset = Resources.Load<TextAsset>( strAssetsLUTFilenamePath );
		JSONNode kAssetsDataJSON = SimpleJSON.JSONNode.Parse( kAssetsLUTTextAsset.text );
		m_kLocalDeltaData = ProcessDeltaData( ref kAssetsDataJSON, false );
		// We have to check with the current revision against the different total_fix revision
		ServerManager.SharedInstance.SetRevisionVersion(m_kLocalDeltaData.m_iRevisionVersion);
		
		// The endpoint is registered before the request is sent, so 200 and 500 replies reach
		// OnContentDeltaResponse.
		NetworkManager.SharedInstance.RegistryEndPoint( CONTENT_DELTA_ENDPOINT,
		                                                NetworkManager.EPacketEncryption.E_ENCRYPTION_NONE,
		                                                new int[]{ 200, 500 },
		                                                OnContentDeltaResponse );
		
		RequestAssetsLUT();
	}
	
	public void SetListener( ContentDeltaManager.ContentDeltaListener kContentDeltaListener )
	{
		m_kContentDeltaListener = kContentDeltaListener;
	}

	public bool CheckIfInitialised()
	{
		if( !m_bInitialised )
		{
			Debug.Log( "ContentDeltaManager is not initialised!" );
		}
		return m_bInitialised;
	}

	public ContentDeltaManager.ContentDeltaListener GetListener()
	{
		return m_kContentDeltaListener;
	}

	public bool IsTherePasswordIssue()
	{
		return m_bPasswordCompressionFailed;
	}

	/// <summary>
	/// True once the manager is initialised and the download-complete flag has been raised.
	/// </summary>
	public bool AreContentDeltasDownloadedAndReady()
	{
		return ( m_bInitialised && m_bAllContentDeltasAreDownloaded );
	}

	/// <summary>
	/// Returns the versions, in application order, that hold a delta whose name equals the filename
	/// part of the path; "Data/items" matches entries named "items". A version appears twice if two
	/// of its entries map to the same name.
	/// </summary>
	public List<int> IsFileWithDeltas( string strFilePath )
	{
		List<int> kDeltaVersions = new List<int>();
		string strFilename = Path.GetFileName( strFilePath );
		for( int i = 0 ; i < m_kDeltaVersionsToProcess.Count ; i++ )
		{
			int iDeltaVersion = m_kDeltaVersionsToProcess[ i ];
			if( m_kDeltaFilesByVersion.ContainsKey( iDeltaVersion ) )
			{
				List<DeltaFilesInfo> kDeltasFilesInfoList = m_kDeltaFilesByVersion[ iDeltaVersion ];
				if( kDeltasFilesInfoList != null )
				{
					for( int iDeltaFile = 0 ; iDeltaFile < kDeltasFilesInfoList.Count ; iDeltaFile++ )
					{
						if( kDeltasFilesInfoList[ iDeltaFile ].m_strContentFilename.CompareTo( strFilename ) == 0 )
						{
							kDeltaVersions.Add( iDeltaVersion );
						}
					}
				}
			}
		}
		return kDeltaVersions;
	}

	/**
	 * Useful to debug wrong server CRCs in development phase.
	 * It compares the local content CRC against the one sent from the server.
	 * This information is thrown through the debugger console.
	 * Remove the call itself from client code once the deltas are in production.
	 * The function receives a list with the different folders we might need to load content from.
	 */
	public void ReviewCurrentServerCRCs( ref List<string> kContentFolders )
	{
		// Checks each asset of the local LUT loaded by Initialise, trying the folders in order and
		// using the first one in which the asset loads.
		foreach( var assetFilename in m_kLocalDeltaData.m_kAssetCRCs )
		{			
			string strContentFilename = assetFilename.Key;
			long iContentCRC = assetFilename.Value;
			bool bContentFilenameIsValid = false;
			for( int i = 0 ; i < kContentFolders.Count ; i++ )
			{
				string strContentFilenamePathWithoutExtension = kContentFolders[ i ] + "/" + strContentFilename;
				TextAsset kContentTextAsset = Resources.Load<TextAsset>( strContentFilenamePathWithoutExtension );
				
				if( kContentTextAsset != null )
				{
					string cachedFileContent = kContentTextAsset.text;
					// Line breaks are removed before hashing, so the CRC does not depend on line
					// endings; ProcessContentDeltasForFile hashes the same way.
					cachedFileContent = cachedFileContent.Replace( "\n", string.Empty );
					cachedFileContent = cachedFileContent.Replace( "\r", string.Empty );
					byte[] kContentBytes = StringUtils.GetBytes( cachedFileContent, true );
					long iCachedContentLocalCRC = StringUtils.CRC32( kContentBytes );
					
					if( iCachedContentLocalCRC != iContentCRC )
					{
						Debug.LogWarning( "CONTENT CRC DOES NOT MATCH !!: " + strContentFilenamePathWithoutExtension +
						                  "   Local " + iCachedContentLocalCRC + " != " + iContentCRC + " assetsLUT" );
					}
					
					bContentFilenameIsValid = true;
					break;
				}
			}

			if( !bContentFilenameIsValid )
			{
				Debug.LogWarning( "CONTENT FILE DOES NOT EXIST !!: " + strContentFilename );
			}
		}
	}

	/**
	 * This function tries to process modify the content with the deltas just downloaded.
	 * It returns also the "deltaContentResult" from Content Deltas that let the client side to know if a replacement
	 * was done against the original content or not.
	 * It also can send the original content in case of being needed.
	 * THIS IS THE KEY FUNCTION OF THE WHOLE ASSETS-DELTAS SYSTEM.
	 */
	public string ProcessContentDeltasForFile( string strFilePath,
	                                           out string strOriginalContent,
	                                           out eDeltaContentResult deltaContentResult,
	                                           bool bCacheContentDeltaResultString = false,
	                                           bool bUseOriginalFile = false )
	{
		// A cached entry is returned once and then removed, always with OK; bUseOriginalFile has
		// an effect only on this path.
		if( m_kCachedDeltaContentResults.ContainsKey( strFilePath ) )
		{
			deltaContentResult = eDeltaContentResult.E_DELTA_CONTENT_OK;
			strOriginalContent = m_kCachedDeltaContentResults[ strFilePath ].m_strOriginalContent;
			string strProcessedDeltaContent = m_kCachedDeltaContentResults[ strFilePath ].m_strDeltaProcessedContent;
			if( bUseOriginalFile )
			{
				strProcessedDeltaContent = strOriginalContent;
			}
			m_kCachedDeltaContentResults.Remove( strFilePath );
			return strProcessedDeltaContent;
		}

		TextAsset pAssetToLoad = ( TextAsset )Resources.Load( strFilePath, typeof( TextAsset ) );
		if( pAssetToLoad == null )
		{
			Debug.LogError( "Could not load text asset: " + strFilePath );
			deltaContentResult = eDeltaContentResult.E_DELTA_CONTENT_ERROR;
			strOriginalContent = string.Empty;
			return string.Empty;
		}

		// Original Content
		strOriginalContent = pAssetToLoad.text;

		// After a password failure, assets are returned unpatched.
		if( m_bPasswordCompressionFailed )
		{
			deltaContentResult = eDeltaContentResult.E_DELTA_CONTENT_PASSWORD_ISSUE;
			return strOriginalContent;
		}

		// We assume that the result content is the same as the original to start
		string strResultContent = strOriginalContent;

		// Add Deltas Modifiers
		if( AreContentDeltasDownloadedAndReady() )
		{
			bool bCRCforDeltasIsNotMatching = false;

			// Content Deltas Modifiers
			List<int> kDeltaVersions = null;
			// Each version's modifiers work on the output of the previous version, in ascending
			// order.
			if( ( kDeltaVersions = IsFileWithDeltas( strFilePath ) ).Count > 0 )
			{
				string strFilename = Path.GetFileName( strFilePath );
				for( int v = 0 ; v < kDeltaVersions.Count ; v++ )
				{
					if( m_kDeltaFilesByVersion.ContainsKey( kDeltaVersions[ v ] ) )
					{
						List<DeltaFilesInfo> kDeltasFilesInfoList = m_kDeltaFilesByVersion[ kDeltaVersions[ v ] ];
						if( kDeltasFilesInfoList != null )
						{
							for( int iDeltaFile = 0 ; iDeltaFile < kDeltasFilesInfoList.Count ; iDeltaFile++ )
							{
								if( kDeltasFilesInfoList[ iDeltaFile ].m_strContentFilename.CompareTo( strFilename ) == 0 )
								{
									DeltaFilesInfo kDeltaFilesInfo = kDeltasFilesInfoList[ iDeltaFile ];
									string strOutContent;
									kDeltaFilesInfo.ProcessDeltaModifiers( strResultContent, out strOutContent );
									strResultContent = strOutContent;
									
									// The CRC is checked only after the final version, and only
									// for files that have a CRC in the server LUT.
									if( v == ( kDeltaVersions.Count - 1 ) )
									{
										string cachedFileContent = strResultContent;
										cachedFileContent = cachedFileContent.Replace( "\n", string.Empty );
										cachedFileContent = cachedFileContent.Replace( "\r", string.Empty );

										byte[] kByteContent = StringUtils.GetBytes( cachedFileContent, true );
										long iContentCRC = StringUtils.CRC32( kByteContent );

										if( m_kServerDeltaData.m_kAssetCRCs.ContainsKey( strFilename ) &&
										    iContentCRC != m_kServerDeltaData.m_kAssetCRCs[ strFilename ] )
										{
											Debug.Log( "Content Deltas CRC not matching for file " + strFilename + ": " + iContentCRC + "   AssetsLUTCRC: " + m_kServerDeltaData.m_kAssetCRCs[ strFilename ] );
											Debug.Log( "Content: " + strResultContent );
											bCRCforDeltasIsNotMatching = true;
										}
									}

									// The cache entry is overwritten for every delta applied, so
									// it ends up holding the final result.
									if( bCacheContentDeltaResultString )
									{
										CachedDeltaContentResult kCachedDeltaContentResult = new CachedDeltaContentResult();
										kCachedDeltaContentResult.m_strDeltaProcessedContent = strResultContent;
										kCachedDeltaContentResult.m_strOriginalContent = strOriginalContent;
										m_kCachedDeltaContentResults[ strFilePath ] = kCachedDeltaContentResult;
									}
								}
							}
						}
					}
				}
			}

			// On a CRC mismatch the patched content is still returned; only the status reports the
			// issue.
			if( bCRCforDeltasIsNotMatching )
			{
				deltaContentResult = eDeltaContentResult.E_DELTA_CONTENT_CRC_ISSUE;
			}
			else
			{
				deltaContentResult = eDeltaContentResult.E_DELTA_CONTENT_OK;
			}
		}
		else
		{
			deltaContentResult = eDeltaContentResult.E_DELTA_CONTENT_NOT_READY;
		}

		return strResultContent;
	}

	/// <summary>
	/// Switches the server revision to the one from the server LUT, but only when the release
	/// versions match.
	/// </summary>
	public void ContentIsReadyForServerRevision()
	{
		if (m_kLocalDeltaData.m_iReleaseVersion.CompareTo(m_kServerDeltaData.m_iReleaseVersion) == 0) {
			ServerManager.SharedInstance.SetRevisionVersion(m_kServerDeltaData.m_iRevisionVersion);
		}
	}

	// Update is called once per frame
	public void Update ()
	{
		// Creating the marker also marks the manager initialised, which
		// AreContentDeltasDownloadedAndReady needs.
		if( m_bCanCreateDummyDownloadedFile )
		{
			CaletySettings pCaletySettings = ( CaletySettings )Resources.Load( "CaletySettings" );
			if( pCaletySettings != null )
			{
				string strDeltasFolderPath = CONTENT_DELTA_DOWNLOAD_FOLDER + "/" + pCaletySettings.GetClientBuildVersion() + "/" + m_kServerDeltaData.m_iDeltasVersion;
				string strDownloadedFile = FileUtils.GetDeviceStoragePath( strDeltasFolderPath + "/" + CONTENT_DELTA_DOWNLOADED_FILE, CaletyConstants.DESKTOP_DEVICE_STORAGE_PATH_SIMULATED );
				
				// Dummy file is created to avoid missing tracking of content actually downloaded when save game is executed
				FileStream fileStreamCache = File.Create( strDownloadedFile );
				if( fileStreamCache != null )
				{
					fileStreamCache.Close();
				}
			}
			
			m_bCanCreateDummyDownloadedFile = false;
			m_bInitialised = true;
		}

		// This runs after the marker is written, because CheckDeltaContentFilesAreDownloaded
		// deletes the deltaContent tree when the marker is missing.
		if( m_bCanProcessAndPrepareDownloadedFiles )
		{
			ProcessAndPrepareDownloadedFiles();
			m_bCanProcessAndPrepareDownloadedFiles = false;
		}

		// The listener is told after unpacking in the same frame, so the modifiers are ready when
		// the callback runs.
		if( m_bNeedToNotifyAllContentDeltasAreDownloaded )
		{
			if( m_kContentDeltaListener != null )
			{
				m_kContentDeltaListener.onContentDeltaAllDownloaded( true );
			}
			m_bNeedToNotifyAllContentDeltasAreDownloaded = false;
		}
	}
}
