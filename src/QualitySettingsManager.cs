/*
 * Chooses, applies and saves the game's graphics settings: anti-aliasing, frame-rate cap, Unity
 * quality level, screen effects and shadow style. A single component, created on first use, builds
 * a ladder of five preset configurations and loads saved preferences. Any configuration is applied
 * by writing GlobalConfiguration fields and then running the Configure methods against scene
 * objects. A preset index comes from a server response or from per-preset frame rates passed to
 * SelectPerformanceFromData, and it is stored in PlayerPrefs before being applied because the
 * vsync rule reads it back. Update reacts to UI changes, new arenas and shadow-type changes, and
 * saves settings to PlayerPrefs whenever a Configure call marked them dirty.
 */
using UnityEngine;
using System.Collections.Generic;

using SimpleJSON;

public class QualitySettingsManager : MonoBehaviour
{
    /// <summary>
    /// Callback for the server retrieval. The flag is true when no usable settings came back (204
    /// or an error code), so the caller should run its own performance test. It is false after a
    /// 200 response has been applied.
    /// </summary>
    public class QualitySettingsListenerBase
    {
        public virtual void onQualitySettingsRetrieved(bool bNeedToRunPerformanceTest) { }
    }

    /// <summary>
    /// Set only by SharedInstance. GetInstance returns it as is, so it stays null until
    /// SharedInstance has been read once.
    /// </summary>
    private static QualitySettingsManager s_pInstance = null;

    /// <summary>
    /// Both paths are registered with the network layer in Awake and used with
    /// ServerManager.SendCommand. Their callbacks are OnQualitySettingsRetrieved and
    /// OnQualitySettingsUploaded.
    /// </summary>
    private static readonly string QUALITY_SETTINGS_RETRIEVE_ENDPOINT = "/api/aquality/settings";
    private static readonly string QUALITY_SETTINGS_UPLOAD_ENDPOINT = "/api/quality/upload";

    /// <summary>
    /// Key names shared by the saved-preferences JSON, the battery-save JSON and the preset
    /// configurations, so LoadData can read any of them.
    /// </summary>
    public static readonly string KEY_ANTIALIAS_ENABLED = "antialiasEnabled";
    public static readonly string KEY_ANTIALIAS = "antialias";
    public static readonly string KEY_QUALITY_SETTINGS_LEVEL = "qualitySettingsLevel";
    public static readonly string KEY_FIXED_TO_30_FPS = "fixedFPS";
    public static readonly string KEY_SCREEN_FXS_ENABLED = "screenFXSEnabled";
    public static readonly string KEY_SHADOW_TYPE = "shadowsType";
    public static readonly string KEY_POWER_SAVING_MODE = "powerSavingMode";

    /// <summary>
    /// PlayerPrefs keys. The first two hold the current and battery-save settings as JSON strings.
    /// The last holds the chosen preset index as an int, and GetSavedPerformanceConfiguration
    /// returns -1 while it is absent.
    /// </summary>
    private static readonly string KEY_PREFS = "QUALITY_PREFERENCES";
    private static readonly string KEY_BATTERY_PREFS = "QUALITY_BATTERY_PREFERENCES";
    private static readonly string KEY_QUALITY_PERFORMANCE_TEST = "QUALITY_PERFORMANCE_TEST";

    // Available Performance Configurations (from bad to good), generated in GeneratePerformanceConfigurations
    private static JSONNode[] m_PerformanceConfigurations = null;
    /// <summary>
    /// One minimum frame rate per preset, in the same order as m_PerformanceConfigurations. A
    /// preset qualifies when the frame rate measured for it is strictly above its entry. The length
    /// must be at least the preset count, because SelectPerformanceFromData indexes both arrays
    /// with the same counter.
    /// </summary>
    public static readonly float[] PERFORMANCE_FPS_THRESHOLD = new float[] {
        0.0f,
        25.0f,
        35.0f,
        45.0f,
        50.0f
    };

    /// <summary>
    /// If even preset 0 is chosen and its measured frame rate is below this,
    /// SelectPerformanceFromData also turns power-saving mode on.
    /// </summary>
    private static readonly float PERFORMANCE_FPS_EXTRA_BAD_QUALITY = 15.0f;



    // Listener
    private QualitySettingsListenerBase m_kQualitySettingsListener;

    // directional light that throws the shadow
    private Light m_kMainDirectionalSceneLight;
    // all renders that can receive shadow's shadow
    private Renderer[] m_kRealtimeModelShadowRenderers;

    // shader used for receiving model's shadow
    private Shader m_kShadowGroundShader;
    // versions
    private Shader m_kShadowGroundSoftShader;
    /// <summary>
    /// GroundShadowModifier objects register and unregister themselves here. ConfigureShadows
    /// switches all of them on for SIMPLE shadows and off for every other type.
    /// </summary>
    private List<GroundShadowModifier> m_kShadowGroundModifiers = new List<GroundShadowModifier>();

    // tracking last known pcf enabled, so that it can be removed when updating quality level
    private string m_kLastEnabledPCF = string.Empty;

    // Sub cameras, we will enable and disable at runtime
    private GameObject m_kGameCameras;
    /// <summary>
    /// Built once by SetEnabledSubCameras from the "Scene Camera/Scene Camera All" node. The camera
    /// on that node is kept enabled, and every object below it is switched as a sub camera.
    /// </summary>
    private Camera m_kCameraAll;
    private List<GameObject> m_kSubCamerasGO;

    // detect light setting changes
    private int m_iPreviousShadowsTypeSetting = -1;

    // Ui Active? to disable fx
    private bool m_bLastUICheck = true;

    // Force Update due to fast switching of modes
    private bool m_bForceUpdate = false;

    // Scene, we need to check the new scene
    private bool m_bNeedToCheckNewScene = false;
    /// <summary>
    /// Arena object already scanned for its light and shadow renderers. Update compares against it
    /// so the same arena is not searched twice.
    /// </summary>
    private GameObject m_kLastArenaChecked = null;

    /// <summary>
    /// Set by every Configure method. When Update sees it set, it writes the current
    /// GlobalConfiguration values to PlayerPrefs and clears it.
    /// </summary>
    private bool m_bDirty = false;


    // Extra Geometry To Disable
    private string[] m_kGameObjectsToDelete = new string[] {
        "EffectsPreviewer",
        "CAM_FOREST(Clone)",
        "New Game Object"
    };


    // we want to store the results of the performance test and upload it to the server in order to fix performance issues in the future
    private bool m_bNeedToUploadPerformanceTestResultsToServer = false;
    /// <summary>
    /// Set when the retrieve request fails with an error code. UploadQualitySettingsToServer then
    /// drops the pending upload instead of sending it.
    /// </summary>
    private bool m_bAvoidToUploadPerformanceTestResultsToServer = false;



    public QualitySettingsManager()
    { }



    /// <summary>
    /// Creates the component on first access, then fills the preset table before LoadPrefs. This
    /// order matters because anything that later applies a preset by index needs the table filled.
    /// Later reads return the same instance.
    /// </summary>
    public static QualitySettingsManager SharedInstance
    {
        get
        {
            if (s_pInstance == null)
            {
                s_pInstance = GameContext.AddMainComponent<QualitySettingsManager>();
                s_pInstance.GeneratePerformanceConfigurations();
                s_pInstance.LoadPrefs();
            }

            return s_pInstance;
        }
    }


    #region COMMERCE CALLBACKS
    /// <summary>
    /// Handles the retrieve response by code. 200 classifies the returned settings into a preset
    /// index, saves it and applies it with the 30 FPS cap forced. 204 and the error codes only tell
    /// the listener a local test is needed. Error codes also block the later upload. Codes not
    /// listed do nothing.
    /// </summary>
    private bool OnQualitySettingsRetrieved( string strResponse, string strCmd, int iResponseCode )
    {
        switch( iResponseCode )
        {
            case 200:
                JSONNode jsonRes = JSON.Parse( strResponse );
                if ( jsonRes != null )
                {
                    // Reduces the server's descriptive fields to one index into the five presets,
                    // so the server's settings are applied through the same preset table as a
                    // local test.
                    int iQualitySettings = CalculateQualitySettingsIndexFromJSON( ref jsonRes );

                    // Power saving?
                    bool bPowerSaving = false;
                    if ( jsonRes.ContainsKey( "powerSaving" ) == true )
                    {
                        if ( bool.TryParse( (string)jsonRes[ "powerSaving" ], out bPowerSaving ) == false )
                        {
                            bPowerSaving = false;
                        }
                    }
                    // VSYNC_AVAILABLE and the saved index are both written before
                    // SetPerformanceConfiguration. Its ConfigureQualitySettingsLevel call reads
                    // them to decide whether vsync can be used.
                    GlobalConfiguration.VSYNC_AVAILABLE = true;
                    PlayerPrefs.SetInt( KEY_QUALITY_PERFORMANCE_TEST, iQualitySettings );
                    PlayerPrefs.Save();
                    SetPerformanceConfiguration( iQualitySettings, true, bPowerSaving );
                    if( m_kQualitySettingsListener != null )
                        m_kQualitySettingsListener.onQualitySettingsRetrieved( false );
                }
                break;
            case 204:
                if( m_kQualitySettingsListener != null )
                    m_kQualitySettingsListener.onQualitySettingsRetrieved( true );
                break;
            case 500:
            case 501:
            case 503:
            case 401://Not logged with ID or token
            case 406://not Authorized with OAUTH2
                if ( m_kQualitySettingsListener != null )
                    m_kQualitySettingsListener.onQualitySettingsRetrieved( true );

                m_bAvoidToUploadPerformanceTestResultsToServer = true;
                break;
        }

        return ( false ); // do not destroy
    }

    /// <summary>
    /// The upload reply is ignored whatever its code. Returning false matches the retrieve
    /// callback.
    /// </summary>
    private bool OnQualitySettingsUploaded( string strResponse, string strCmd, int iResponseCode )
    {
        return ( false );
    }
    #endregion

    /// <summary>
    /// Restores the settings saved by Update under KEY_PREFS without forcing the 30 FPS cap. When
    /// nothing has been saved yet, LoadData is skipped if the parse result is null.
    /// </summary>
    private void LoadPrefs()
    {
        string strPrefs = PlayerPrefs.GetString( KEY_PREFS );
        JSONNode data = JSON.Parse( strPrefs );
        LoadData( data, false );
    }

    /// <summary>
    /// Copies a settings JSON into GlobalConfiguration and then reapplies everything in a fixed
    /// order. A null node changes nothing. bForce30FPS can only turn the cap on, never off. A true
    /// bPowerSaving wins over the stored value; otherwise the stored key is used if present, and
    /// false if not.
    /// </summary>
    public void LoadData( JSONNode data, bool bForce30FPS, bool bPowerSaving = false )
    {
        if ( data != null )
        {
            GlobalConfiguration.ANTIALIAS_ENABLED = data[ KEY_ANTIALIAS_ENABLED ].AsBool;
            GlobalConfiguration.ANTIALIAS = data[ KEY_ANTIALIAS ].AsInt;

            // Enabled anti-aliasing with level 0 would select no mode in ConfigureAntiAlias, so it
            // is raised to 2.
            if ( GlobalConfiguration.ANTIALIAS_ENABLED == true && GlobalConfiguration.ANTIALIAS == 0 )
                GlobalConfiguration.ANTIALIAS = 2;

            // Logical OR of the stored flag and the caller's request. For example, stored false
            // with bForce30FPS true gives true.
            GlobalConfiguration.FIXED_TO_30_FPS = data[ KEY_FIXED_TO_30_FPS ].AsBool | bForce30FPS;
            GlobalConfiguration.QUALITY_SETTINGS_LEVEL = data[ KEY_QUALITY_SETTINGS_LEVEL ].AsInt;
            GlobalConfiguration.SCREEN_FXS_ENABLED = data[ KEY_SCREEN_FXS_ENABLED ].AsBool;
            GlobalConfiguration.SHADOW_TYPE = data[ KEY_SHADOW_TYPE ].AsInt;

            if ( bPowerSaving == true )
            {
                GlobalConfiguration.POWER_SAVING_MODE = bPowerSaving;
            }
            else if ( data.ContainsKey( KEY_POWER_SAVING_MODE ) == true )
            {
                GlobalConfiguration.POWER_SAVING_MODE = data[ KEY_POWER_SAVING_MODE ].AsBool;
            }
            else
            {
                GlobalConfiguration.POWER_SAVING_MODE = false;
            }

            // Set global configs
            ConfigureAntiAlias();
            ConfigureFrameRate();
            ConfigureQualitySettingsLevel();
            ConfigureScreenFXs();
            // ConfigureShadows runs last because it overwrites QUALITY_SETTINGS_LEVEL from the
            // shadow type and calls ConfigureQualitySettingsLevel again. The level finally used is
            // therefore 1 for NO_PCF and 0 for every other shadow type.
            ConfigureShadows();
        }
    }

    /// <summary>
    /// Fills the static preset table with five configurations in rising cost. Each step adds one
    /// feature: 1 raises the quality level and uses NO_PCF shadows, 2 adds anti-aliasing, 3 adds
    /// screen effects, and 4 switches to PCF_8x shadows with quality level 0. None of them fixes 30
    /// FPS or enables power saving; callers add those through LoadData's arguments.
    /// </summary>
    private void GeneratePerformanceConfigurations()
    {
        // secuence should be from low performance to high
        List<JSONNode> performanceConfigurations = new List<JSONNode>();

        // 0 - worst performance
        JSONClass jsonPerformance = new JSONClass();
        // fixed 30 FPS
        jsonPerformance.Add( KEY_FIXED_TO_30_FPS, new JSONData( false ) );
        // Quality Settings Level
        jsonPerformance.Add( KEY_QUALITY_SETTINGS_LEVEL, new JSONData( 0 ) );
        // Screen FXs On
        jsonPerformance.Add( KEY_SCREEN_FXS_ENABLED, new JSONData( false ) );
        // Antialias
        jsonPerformance.Add( KEY_ANTIALIAS, new JSONData( 0 ) );
        jsonPerformance.Add( KEY_ANTIALIAS_ENABLED, new JSONData( false ) );
        // Shadow type
        jsonPerformance.Add( KEY_SHADOW_TYPE, new JSONData( (int)GlobalConfiguration.EShadowType.SIMPLE ) );
        // Power saving mode
        jsonPerformance.Add( KEY_POWER_SAVING_MODE, new JSONData( false ) );
        performanceConfigurations.Add( jsonPerformance );


        // 1
        jsonPerformance = new JSONClass();
        // fixed 30 FPS
        jsonPerformance.Add( KEY_FIXED_TO_30_FPS, new JSONData( false ) );
        // Quality Settings Level
        jsonPerformance.Add( KEY_QUALITY_SETTINGS_LEVEL, new JSONData( 1 ) );
        // Screen FXs On
        jsonPerformance.Add( KEY_SCREEN_FXS_ENABLED, new JSONData( false ) );
        // Antialias
        jsonPerformance.Add( KEY_ANTIALIAS, new JSONData( 0 ) );
        jsonPerformance.Add( KEY_ANTIALIAS_ENABLED, new JSONData( false ) );
        // Shadow type
        jsonPerformance.Add( KEY_SHADOW_TYPE, new JSONData( (int)GlobalConfiguration.EShadowType.NO_PCF ) );
        // Power saving mode
        jsonPerformance.Add( KEY_POWER_SAVING_MODE, new JSONData( false ) );
        performanceConfigurations.Add( jsonPerformance );


        // 2
        jsonPerformance = new JSONClass();
        // fixed 30 FPS
        jsonPerformance.Add( KEY_FIXED_TO_30_FPS, new JSONData( false ) );
        // Quality Settings Level
        jsonPerformance.Add( KEY_QUALITY_SETTINGS_LEVEL, new JSONData( 1 ) );
        // Screen FXs On
        jsonPerformance.Add( KEY_SCREEN_FXS_ENABLED, new JSONData( false ) );
        // Antialias
        jsonPerformance.Add( KEY_ANTIALIAS, new JSONData( 2 ) );
        jsonPerformance.Add( KEY_SHADOW_TYPE, new JSONData( (int)GlobalConfiguration.EShadowType.NO_PCF ) );
        jsonPerformance.Add( KEY_ANTIALIAS_ENABLED, new JSONData( true ) );
        // Power saving mode
        jsonPerformance.Add( KEY_POWER_SAVING_MODE, new JSONData( false ) );
        performanceConfigurations.Add( jsonPerformance );
        // 3
        jsonPerformance = new JSONClass();
        // fixed 30 FPS
        jsonPerformance.Add( KEY_FIXED_TO_30_FPS, new JSONData( false ) );
        // Quality Settings Level
        jsonPerformance.Add( KEY_QUALITY_SETTINGS_LEVEL, new JSONData( 1 ) );
        // Screen FXs On
        jsonPerformance.Add( KEY_SCREEN_FXS_ENABLED, new JSONData( true ) );
        // Antialias
        jsonPerformance.Add( KEY_ANTIALIAS, new JSONData( 2 ) );
        jsonPerformance.Add( KEY_SHADOW_TYPE, new JSONData( (int)GlobalConfiguration.EShadowType.NO_PCF ) );
        jsonPerformance.Add( KEY_ANTIALIAS_ENABLED, new JSONData( true ) );
        // Power saving mode
        jsonPerformance.Add( KEY_POWER_SAVING_MODE, new JSONData( false ) );
        performanceConfigurations.Add( jsonPerformance );

        // 4
        jsonPerformance = new JSONClass();
        // fixed 30 FPS
        jsonPerformance.Add( KEY_FIXED_TO_30_FPS, new JSONData( false ) );
        // Quality Settings Level
        jsonPerformance.Add( KEY_QUALITY_SETTINGS_LEVEL, new JSONData( 0 ) );
        // Screen FXs On
        jsonPerformance.Add( KEY_SCREEN_FXS_ENABLED, new JSONData( true ) );
        // Antialias
        jsonPerformance.Add( KEY_ANTIALIAS, new JSONData( 2 ) );
        jsonPerformance.Add( KEY_SHADOW_TYPE, new JSONData( (int)GlobalConfiguration.EShadowType.PCF_8x ) );
        jsonPerformance.Add( KEY_ANTIALIAS_ENABLED, new JSONData( true ) );
        // Power saving mode
        jsonPerformance.Add( KEY_POWER_SAVING_MODE, new JSONData( false ) );
        performanceConfigurations.Add( jsonPerformance );

        // Indices into this array are what PlayerPrefs stores and what
        // CalculateQualitySettingsIndexFromJSON and SelectPerformanceFromData return.
        m_PerformanceConfigurations = performanceConfigurations.ToArray();
    }

    /// <summary>
    /// Maps server-style string fields to a preset index by checking the most costly feature first:
    /// PCF_4x or above gives 4, then screen effects 3, then anti-aliasing 2, then NO_PCF or above
    /// 1, else 0. Boolean fields are parsed with bool.TryParse, so a missing or unparsable value
    /// counts as false. For example, with shadows below PCF_4x and screenFX "true", the result is 3
    /// whatever antiAliasing says.
    /// </summary>
    private int CalculateQualitySettingsIndexFromJSON( ref JSONNode kJSON )
    {
        int ret = 0;

        // AA on?
        bool bAAOn = false;
        if ( kJSON.ContainsKey( "antiAliasing" ) == true )
        {
            if ( bool.TryParse( (string)kJSON[ "antiAliasing" ], out bAAOn ) == false )
            {
                bAAOn = false;
            }
        }

        // ScreenFx On?
        bool bScreenFxOn = false;
        if ( kJSON.ContainsKey( "screenFX" ) == true )
        {
            if ( bool.TryParse( (string)kJSON[ "screenFX" ], out bScreenFxOn ) == false )
            {
                bScreenFxOn = false;
            }
        }

        // Quality Level
        int iQualityLevel = 0;
        if ( kJSON.ContainsKey( "qualitySettings" ) == true )
        {
            // Only "low" and "medium" are matched. Any other value leaves the level at 0.
            string strQualityLevel = kJSON[ "qualitySettings" ];
            if ( strQualityLevel.CompareTo( "low" ) == 0 )
                iQualityLevel = 0;
            else if ( strQualityLevel.CompareTo( "medium" ) == 0 )
                iQualityLevel = 1;
        }

        // Extra Geometry On?
        bool bExtraGeo = false;
        if ( kJSON.ContainsKey( "extraGeometry" ) == true )
        {
            if ( bool.TryParse( (string)kJSON[ "extraGeometry" ], out bExtraGeo ) == false )
            {
                bExtraGeo = false;
            }
        }

        // PowerSaving On?
        bool bPowerSaving = false;
        if ( kJSON.ContainsKey( "powerSaving" ) == true )
        {
            if ( bool.TryParse( (string)kJSON[ "powerSaving" ], out bPowerSaving ) == false )
            {
                bPowerSaving = false;
            }
        }

        // Shadows?
        int iShadowType = (int)GlobalConfiguration.EShadowType.SIMPLE;
        if ( kJSON.ContainsKey( "shadows" ) == true )
        {
            string strShadows = kJSON[ "shadows" ];
            if ( strShadows.CompareTo( "simple" ) == 0 )
                iShadowType = (int)GlobalConfiguration.EShadowType.SIMPLE;
            else if ( strShadows.CompareTo( "no_pcf" ) == 0 )
                iShadowType = (int)GlobalConfiguration.EShadowType.NO_PCF;
            else if ( strShadows.CompareTo( "pcf_4x" ) == 0 )
                iShadowType = (int)GlobalConfiguration.EShadowType.PCF_8x;
            else if ( strShadows.CompareTo( "pcf_8x" ) == 0 )
                iShadowType = (int)GlobalConfiguration.EShadowType.PCF_8x;
        }


        // These comparisons use the integer values of EShadowType, so they depend on the order of
        // that enum.
        if ( iShadowType >= (int)GlobalConfiguration.EShadowType.PCF_4x )
        {
            ret = 4;
        }
        else
        {
            if ( bScreenFxOn == true )
            {
                ret = 3;
            }
            else
            {
                if ( bAAOn == true )
                {
                    ret = 2;
                }
                else
                {
                    if ( iShadowType >= (int)GlobalConfiguration.EShadowType.NO_PCF )
                    {
                        ret = 1;
                    }
                    else
                    {
                        ret = 0;
                    }
                }
            }
        }

        return ( ret );
    }


    #region PUBLIC METHODS

    /// <summary>
    /// Unlike SharedInstance, this never creates the component and returns null if it does not
    /// exist yet.
    /// </summary>
    public static QualitySettingsManager GetInstance()
    {
        return ( s_pInstance );
    }



    public QualitySettingsListenerBase GetListener()
    {
        return ( m_kQualitySettingsListener );
    }



    /// <summary>
    /// 0 until GeneratePerformanceConfigurations has run, and the table length after that.
    /// SetPerformanceConfiguration uses it as its upper bound.
    /// </summary>
    public int GetPerformanceConfigurationsCount()
    {
        if ( m_PerformanceConfigurations != null )
            return m_PerformanceConfigurations.Length;
        else
            return ( 0 );
    }

    /// <summary>
    /// -1 means no preset was ever chosen. ConfigureQualitySettingsLevel treats that like any index
    /// below 2 and turns vsync off.
    /// </summary>
    public int GetSavedPerformanceConfiguration()
    {
        int ret = -1;
        if ( PlayerPrefs.HasKey( KEY_QUALITY_PERFORMANCE_TEST ) == true )
        {
            ret = PlayerPrefs.GetInt( KEY_QUALITY_PERFORMANCE_TEST );
        }
        return (ret);
    }

    /// <summary>
    /// Saves a copy of the current settings under a separate key, using the same layout Update
    /// writes. RestoreFromBatterySaveSettings can then return to them after a power-saving change.
    /// </summary>
    public void SaveBatterySaveSettings()
    {
        // Create the JSON
        JSONClass prefs = new JSONClass();

        // Keys
        prefs.Add( KEY_ANTIALIAS, new JSONData( GlobalConfiguration.ANTIALIAS ) );
        prefs.Add( KEY_ANTIALIAS_ENABLED, new JSONData( GlobalConfiguration.ANTIALIAS_ENABLED ) );
        prefs.Add( KEY_QUALITY_SETTINGS_LEVEL, new JSONData( GlobalConfiguration.QUALITY_SETTINGS_LEVEL ) );
        prefs.Add( KEY_FIXED_TO_30_FPS, new JSONData( GlobalConfiguration.FIXED_TO_30_FPS ) );
        prefs.Add( KEY_SCREEN_FXS_ENABLED, new JSONData( GlobalConfiguration.SCREEN_FXS_ENABLED ) );
        prefs.Add( KEY_SHADOW_TYPE, new JSONData( GlobalConfiguration.SHADOW_TYPE ) );
        prefs.Add( KEY_POWER_SAVING_MODE, new JSONData( GlobalConfiguration.POWER_SAVING_MODE ) );

        PlayerPrefs.SetString( KEY_BATTERY_PREFS, prefs.ToString() );
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reloads the battery-save copy, with the power-saving and 30 FPS values replaced by the
    /// arguments before LoadData runs. False is passed as LoadData's power-saving argument, so the
    /// value written into the node decides. An empty or missing saved string changes nothing.
    /// </summary>
    public void RestoreFromBatterySaveSettings( bool bPowerSavingMode, bool bForceTo30FPS )
    {
        string strPrefs = PlayerPrefs.GetString( KEY_BATTERY_PREFS );
        if ( strPrefs != null && strPrefs.Length > 0 )
        {
            JSONNode data = JSON.Parse( strPrefs );

            data.Add( KEY_POWER_SAVING_MODE, new JSONData( bPowerSavingMode ) );
            data.Add( KEY_FIXED_TO_30_FPS, new JSONData( bForceTo30FPS ) );

            LoadData(data, bForceTo30FPS, false);
        }
    }

    /// <summary>
    /// Builds text with the same field names and values that CalculateQualitySettingsIndexFromJSON
    /// reads, so a device's result can be sent to the server and classified again later. Every
    /// shadow type except SIMPLE and NO_PCF is reported as "pcf_8x". Extra geometry is included
    /// although the classifier does not use it for the index.
    /// </summary>
    public string GetCurrentQualitySettingsAsJSON()
    {
        string strJSON = "{";
        if ( GlobalConfiguration.QUALITY_SETTINGS_LEVEL == 0 )
        {
            strJSON += "\"qualitySettings\" = \"low\"";
        }
        else
        {
            strJSON += "\"qualitySettings\" = \"medium\"";
        }
        strJSON += ",";
        if ( GlobalConfiguration.SCREEN_FXS_ENABLED == true )
        {
            strJSON += "\"screenFX\" = \"true\"";
        }
        else
        {
            strJSON += "\"screenFX\" = \"false\"";
        }
        strJSON += ",";
        if ( GlobalConfiguration.ANTIALIAS_ENABLED == true )
        {
            strJSON += "\"antiAliasing\" = \"true\"";
        }
        else
        {
            strJSON += "\"antiAliasing\" = \"false\"";
        }
        strJSON += ",";
        if ( GlobalConfiguration.SHADOW_TYPE == (int)GlobalConfiguration.EShadowType.SIMPLE )
        {
            strJSON += "\"shadows\" = \"simple\"";
        }
        else if ( GlobalConfiguration.SHADOW_TYPE == (int)GlobalConfiguration.EShadowType.NO_PCF )
        {
            strJSON += "\"shadows\" = \"no_pcf\"";
        }
        else
        {
            strJSON += "\"shadows\" = \"pcf_8x\"";
        }
        strJSON += ",";
        if ( GlobalConfiguration.EXTRA_GEOMETRY_ENABLED == true )
        {
            strJSON += "\"extraGeometry\" = \"true\"";
        }
        else
        {
            strJSON += "\"extraGeometry\" = \"false\"";
        }
        strJSON += ",";
        if ( GlobalConfiguration.POWER_SAVING_MODE == true )
        {
            strJSON += "\"powerSaving\" = \"true\"";
        }
        else
        {
            strJSON += "\"powerSaving\" = \"false\"";
        }
        strJSON += "}";

        return ( strJSON );
    }



    public void SetListener( QualitySettingsListenerBase kQualitySettingsListener )
    {
        m_kQualitySettingsListener = kQualitySettingsListener;
    }



    /// <summary>
    /// Indices outside 0 to count-1, such as the -1 from an absent saved test, are ignored.
    /// Clearing m_bDirty after LoadData means applying a preset does not by itself cause Update to
    /// save the settings.
    /// </summary>
    public void SetPerformanceConfiguration( int idx, bool bForce30FPS, bool bPowerSaving = false )
    {
        if ( idx > -1 && idx < GetPerformanceConfigurationsCount() )
        {
            LoadData( m_PerformanceConfigurations[ idx ], bForce30FPS, bPowerSaving );
            m_bDirty = false;
        }
    }

    /// <summary>
    /// Does nothing if no AntialiasingAsPostEffect is found in the scene. When anti-aliasing is
    /// enabled, the level is reset to 2, so the chain below selects FXAA1PresetB. When disabled,
    /// the component is switched off and the mode chosen from the stored level does not matter.
    /// </summary>
    public void ConfigureAntiAlias()
    {
        AntialiasingAsPostEffect antiAlias = FindObjectOfType<AntialiasingAsPostEffect>();
        if ( antiAlias != null )
        {
            antiAlias.enabled = GlobalConfiguration.ANTIALIAS_ENABLED;
            if ( GlobalConfiguration.ANTIALIAS_ENABLED == true )
                GlobalConfiguration.ANTIALIAS = 2;

            if ( GlobalConfiguration.ANTIALIAS == 1 )
                antiAlias.mode = AAMode.FXAA1PresetA;
            else if ( GlobalConfiguration.ANTIALIAS == 2 )
                antiAlias.mode = AAMode.FXAA1PresetB;
            else if ( GlobalConfiguration.ANTIALIAS == 3 )
                antiAlias.mode = AAMode.FXAA2;
            else if ( GlobalConfiguration.ANTIALIAS == 4 )
                antiAlias.mode = AAMode.FXAA3Console;
            else if ( GlobalConfiguration.ANTIALIAS == 5 )
                antiAlias.mode = AAMode.NFAA;
            else if ( GlobalConfiguration.ANTIALIAS == 6 )
                antiAlias.mode = AAMode.SSAA;
            else if ( GlobalConfiguration.ANTIALIAS == 7 )
                antiAlias.mode = AAMode.DLAA;
            m_bDirty = true;
        }
    }

    /// <summary>
    /// Applies the Unity quality level, including the changes Unity treats as expensive. Pixel
    /// lights are 0 in power-saving mode and 1 otherwise.
    /// </summary>
    public void ConfigureQualitySettingsLevel()
    {
        // ultra2, normal realtime shadows, set to medium do to extra ground shadows
        QualitySettings.SetQualityLevel( GlobalConfiguration.QUALITY_SETTINGS_LEVEL, true );

        // No power saving?, Pixel light count One
        if ( GlobalConfiguration.POWER_SAVING_MODE == true )
            QualitySettings.pixelLightCount = 0;
        else
            QualitySettings.pixelLightCount = 1;

        // 30 FPS forced?
        if ( GlobalConfiguration.VSYNC_AVAILABLE == true )
        {
            // vSyncCount becomes 1 only if vsync is available, the saved preset is 2 or higher,
            // and the 30 FPS cap is on. For example, saved preset 1 with the cap on still gives 0.
            if( GetSavedPerformanceConfiguration() >= 2 )
            {
                if( GlobalConfiguration.FIXED_TO_30_FPS == true )
                    QualitySettings.vSyncCount = 1;
                else
                    QualitySettings.vSyncCount = 0;
            }
            else
                QualitySettings.vSyncCount = 0;
        }
        else
            QualitySettings.vSyncCount = 0;

        m_bDirty = true;
    }

    /// <summary>
    /// 300 serves as the uncapped setting. In Unity, targetFrameRate has no effect while vSyncCount
    /// is non-zero, so ConfigureQualitySettingsLevel's vsync choice also matters.
    /// </summary>
    public void ConfigureFrameRate()
    {
        if ( GlobalConfiguration.FIXED_TO_30_FPS == true )
        {
            // 30 FPS?
            Application.targetFrameRate = 30;
        }
        else
        {
            // Unlimited
            Application.targetFrameRate = 300;
        }

        m_bDirty = true;
    }


    /// <summary>
    /// Only acts once the scene cameras were found in Awake. Every effect is off while the "UI"
    /// screen is missing. Scene names decide the location effects: a name with "Desert" enables TV
    /// grain and one with "Volcano" enables TV heat, but not when the name also contains "PVP",
    /// "Forest" or "EnchantedF". Depth of field and vignetting follow the global switch.
    /// </summary>
    public void ConfigureScreenFXs()
    {
        if ( this.m_kGameCameras != null )
        {
            bool bActive = GlobalConfiguration.SCREEN_FXS_ENABLED;

            if ( ScreenManager.Instance.exists( "UI" ) == false )
                bActive = false;

            bool bDesert = false;
            bool bVolcano = false;

            if ( bActive == true )
            {
                // Desert is checked before Volcano, so a name containing both gets only the grain
                // effect.
                if ( UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains( "PVP" ) == false &&
                   UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains( "Forest" ) == false &&
                   UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains( "EnchantedF" ) == false )
                {
                    if ( UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains( "Desert" ) == true )
                    {
                        bDesert = true;
                    }
                    else if ( UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains( "Volcano" ) == true )
                    {
                        bVolcano = true;
                    }
                }
            }

            // TV GRAIN
            RuneguardFXTVGrain fxTVGrain = this.m_kGameCameras.GetComponentInChildren<RuneguardFXTVGrain>();
            if ( fxTVGrain != null )
                fxTVGrain.enabled = bDesert;

            // TV HOT
            RuneguardFXTVHot fxTVHot = this.m_kGameCameras.GetComponentInChildren<RuneguardFXTVHot>();
            if ( fxTVHot != null )
                fxTVHot.enabled = bVolcano;

            // Depth Of Field
            RuneguardFXDepthOfField fxDoF = this.m_kGameCameras.GetComponentInChildren<RuneguardFXDepthOfField>();
            if ( fxDoF != null )
                fxDoF.enabled = bActive;

            // Vignetting
            RuneguardFXTVScreenCircle fxVignetting = this.m_kGameCameras.GetComponentInChildren<RuneguardFXTVScreenCircle>();
            if ( fxVignetting != null )
                fxVignetting.enabled = bActive;

        }

        m_bDirty = true;
    }


    /// <summary>
    /// SIMPLE shadows use the registered ground modifiers with light shadows off and the model
    /// shadow renderers hidden. Every other type turns the modifiers off, gives the main light hard
    /// shadows and shows the renderers with a ground shadow shader. Each branch also resets the
    /// quality level: 1 for NO_PCF, 0 otherwise. Scene objects that are still null are skipped.
    /// </summary>
    public void ConfigureShadows()
    {
        if ( GlobalConfiguration.SHADOW_TYPE == (int)GlobalConfiguration.EShadowType.SIMPLE )
        {
            for ( int i = 0 ; i < m_kShadowGroundModifiers.Count ; i++ )
                m_kShadowGroundModifiers[ i ].SetActive( true );

            if ( m_kMainDirectionalSceneLight != null )
                m_kMainDirectionalSceneLight.shadows = LightShadows.None;

            if ( m_kRealtimeModelShadowRenderers != null )
            {
                for ( int i = 0 ; i < m_kRealtimeModelShadowRenderers.Length ; i++ )
                {
                    if ( m_kRealtimeModelShadowRenderers[ i ] != null )
                        m_kRealtimeModelShadowRenderers[ i ].enabled = false;
                }
            }

            GlobalConfiguration.QUALITY_SETTINGS_LEVEL = 0;
            ConfigureQualitySettingsLevel();
        }
        else
        {
            if ( GlobalConfiguration.SHADOW_TYPE == (int)GlobalConfiguration.EShadowType.NO_PCF )
            {
                GlobalConfiguration.QUALITY_SETTINGS_LEVEL = 1;
                ConfigureQualitySettingsLevel();
            }
            else
            {
                GlobalConfiguration.QUALITY_SETTINGS_LEVEL = 0;
                ConfigureQualitySettingsLevel();
            }

            for ( int i = 0 ; i < m_kShadowGroundModifiers.Count ; i++ )
                m_kShadowGroundModifiers[ i ].SetActive( false );

            if ( m_kMainDirectionalSceneLight != null )
                m_kMainDirectionalSceneLight.shadows = LightShadows.Hard;

            if ( m_kRealtimeModelShadowRenderers != null )
            {
                for ( int i = 0 ; i < m_kRealtimeModelShadowRenderers.Length ; i++ )
                {
                    if ( m_kRealtimeModelShadowRenderers[ i ] != null )
                    {
                        m_kRealtimeModelShadowRenderers[ i ].enabled = true;

                        if ( GlobalConfiguration.SHADOW_TYPE == (int)GlobalConfiguration.EShadowType.NO_PCF )
                        {
                            // sharedMaterial is changed, so the shader change reaches every
                            // renderer using that material, not only this one.
                            m_kRealtimeModelShadowRenderers[ i ].sharedMaterial.shader = this.m_kShadowGroundShader;
                        }
                        else
                        {
                            m_kRealtimeModelShadowRenderers[ i ].sharedMaterial.shader = this.m_kShadowGroundSoftShader;
                            // Switches off the keyword enabled on the last pass before a new one
                            // is chosen, so only one filter-size keyword stays active on the
                            // material.
                            if ( m_kLastEnabledPCF != null && m_kLastEnabledPCF.Length > 0 )
                                m_kRealtimeModelShadowRenderers[ i ].sharedMaterial.DisableKeyword( m_kLastEnabledPCF );

                            // A shadow type outside the listed cases keeps the previous keyword
                            // name, which is then enabled again.
                            switch ( GlobalConfiguration.SHADOW_TYPE )
                            {
                                case (int)GlobalConfiguration.EShadowType.PCF_2x:
                                m_kLastEnabledPCF = "SF_PCF2x2";
                                    break;
                                case (int)GlobalConfiguration.EShadowType.PCF_3x:
                                m_kLastEnabledPCF = "SF_PCF3x3";
                                    break;
                                case (int)GlobalConfiguration.EShadowType.PCF_4x:
                                m_kLastEnabledPCF = "SF_PCF4x4";
                                    break;
                                case (int)GlobalConfiguration.EShadowType.PCF_5x:
                                m_kLastEnabledPCF = "SF_PCF5x5";
                                    break;
                                case (int)GlobalConfiguration.EShadowType.PCF_6x:
                                m_kLastEnabledPCF = "SF_PCF6x6";
                                    break;
                                case (int)GlobalConfiguration.EShadowType.PCF_7x:
                                m_kLastEnabledPCF = "SF_PCF7x7";
                                    break;
                                case (int)GlobalConfiguration.EShadowType.PCF_8x:
                                m_kLastEnabledPCF = "SF_PCF8x8";
                                    break;
                            }
                            if ( m_kRealtimeModelShadowRenderers[ i ] != null )
                                m_kRealtimeModelShadowRenderers[ i ].sharedMaterial.EnableKeyword( m_kLastEnabledPCF );
                        }
                    }
                }
            }
        }

        m_bDirty = true;
    }


    /// <summary>
    /// Picks the highest preset whose measured frame rate is strictly above its threshold; it is
    /// not the first one that fails. For example, {40, 30, 20, 10, 5} gives 1, since 30 &gt; 25 but
    /// 20 is not above 35. data needs at least as many entries as there are presets. The index is
    /// saved before being applied, so the vsync rule reads it.
    /// </summary>
    public void SelectPerformanceFromData( float[] data )
    {
        int i = 0;
        int ret = i;
        for ( ; i < SharedInstance.GetPerformanceConfigurationsCount() ; i++ )
        {
            if ( data[ i ] > PERFORMANCE_FPS_THRESHOLD[ i ] )
            {
                ret = i;
            }
        }

        // For example, data[0] = 12 with no later preset qualifying turns on power saving, which
        // SetPerformanceConfiguration then passes to LoadData.
        if ( ret == 0 && data[ 0 ] < PERFORMANCE_FPS_EXTRA_BAD_QUALITY )
        {
            // The worst performance and less than 15fps -> activate power saving
            GlobalConfiguration.POWER_SAVING_MODE = true;
        }
        GlobalConfiguration.VSYNC_AVAILABLE = true;

        PlayerPrefs.SetInt( KEY_QUALITY_PERFORMANCE_TEST, ret );
        PlayerPrefs.Save();

        // The this Game Object has not been init yet, Start not called
        SetPerformanceConfiguration( ret, true, GlobalConfiguration.POWER_SAVING_MODE );

        // Upload the Results :)
        m_bNeedToUploadPerformanceTestResultsToServer = true;
    }

    /// <summary>
    /// GameObject.Find returns only one active object per name, so a second copy with the same name
    /// stays in the scene.
    /// </summary>
    public void DeletePerformanceTestGameObjects()
    {
        for ( int i = 0 ; i < m_kGameObjectsToDelete.Length ; i++ )
        {
            GameObject go = GameObject.Find( m_kGameObjectsToDelete[ i ] );
            if ( go != null )
                Destroy( go );
        }
    }

    /// <summary>
    /// Reapplies the saved preset and keeps the current 30 FPS flag. Power saving is passed as
    /// false, so the preset's own value decides it. If no preset was saved, only VSYNC_AVAILABLE
    /// changes and the settings are marked for saving.
    /// </summary>
    public void ResetPerformanceSettings()
    {
        int performanceConfig = GetSavedPerformanceConfiguration();
        GlobalConfiguration.VSYNC_AVAILABLE = true;
        SetPerformanceConfiguration( performanceConfig, GlobalConfiguration.FIXED_TO_30_FPS, false );

        m_bDirty = true;
    }

    #endregion



    /// <summary>
    /// The force flag makes the next Update run ConfigureShadows, so the new modifier gets the
    /// right on or off state at once. Unregistering does not force an update.
    /// </summary>
    public void RegistryGroundShadowModifier( GroundShadowModifier kGroundShadowModifier )
    {
        m_kShadowGroundModifiers.Add( kGroundShadowModifier );
         m_bForceUpdate = true;
    }


    public void UnRegistryGroundShadowModifier( GroundShadowModifier kGroundShadowModifier )
    {
        m_kShadowGroundModifiers.Remove( kGroundShadowModifier );
    }


    /// <summary>
    /// Forgets the previous scene's light and renderers so ConfigureShadows will not touch them.
    /// Update then searches for a new "Arena" object until one different from the last checked is
    /// found.
    /// </summary>
    public void CheckNewScene()
    {
        m_bNeedToCheckNewScene = true;

        // Avoid Detecting shadow mesh from previous scene
        m_kMainDirectionalSceneLight = null;
        m_kRealtimeModelShadowRenderers = null;
    }


    //
    // DO NOT MAKE ANY CALCULATION HERE. UPDATE IS BEING USED TO CHECK BOOLEANS INSTEAD.
    //
    private void Awake()
    {
        // Both shaders are loaded once here and later set on the shadow renderers' materials by
        // ConfigureShadows.
        this.m_kShadowGroundShader = (Shader)Resources.Load( "Shaders/Shadows/Shadows Ground" );
        this.m_kShadowGroundSoftShader = (Shader)Resources.Load( "Shaders/Shadows/Shadows Ground Soft" );

        m_kGameCameras = GameObject.Find( "Scene Cameras" );

        // Builds the sub-camera list and starts with every sub camera inactive. The Configure
        // chain only runs when they are enabled.
        SetEnabledSubCameras( false );

        // Register Network Endpoints
        NetworkManager.SharedInstance.RegistryEndPoint( QUALITY_SETTINGS_RETRIEVE_ENDPOINT, NetworkManager.EPacketEncryption.E_ENCRYPTION_NONE, new int[] { 200, 204, 401, 406, 500, 501, 503 }, OnQualitySettingsRetrieved );
        NetworkManager.SharedInstance.RegistryEndPoint( QUALITY_SETTINGS_UPLOAD_ENDPOINT, NetworkManager.EPacketEncryption.E_ENCRYPTION_NONE, new int[] { 200, 401, 406, 500, 503 }, OnQualitySettingsUploaded );
    }


    public void RetrieveQualitySettingsFromServer()
    {
        // The reply arrives through OnQualitySettingsRetrieved.
        ServerManager.SharedInstance.SendCommand( QUALITY_SETTINGS_RETRIEVE_ENDPOINT, (string)null );
    }


    /// <summary>
    /// Sends at most once per measurement. The pending flag is cleared even when the send is
    /// skipped after a failed retrieve. The body is the text from GetCurrentQualitySettingsAsJSON,
    /// with the session's uid and token as headers.
    /// </summary>
    public void UploadQualitySettingsToServer()
    {
        if ( m_bNeedToUploadPerformanceTestResultsToServer == true )
        {
            if ( m_bAvoidToUploadPerformanceTestResultsToServer == false )
            {
                string strJSON = GetCurrentQualitySettingsAsJSON();

                Dictionary<string, string> headers = new Dictionary<string, string>();
                headers[ "uid" ] = GameSessionManager.SharedInstance.GetUID();
                headers[ "token" ] = GameSessionManager.SharedInstance.GetUserToken();
                ServerManager.SharedInstance.SendCommand( QUALITY_SETTINGS_UPLOAD_ENDPOINT, headers, strJSON );
            }

            m_bNeedToUploadPerformanceTestResultsToServer = false;
        }
    }
    

    /// <summary>
    /// On the first call, collects every Transform below "Scene Camera All", nested ones included,
    /// as sub cameras. The list is not rebuilt afterwards. The main camera is always enabled and
    /// only the sub cameras follow bEnabled. Enabling them reapplies all settings in the same order
    /// as LoadData.
    /// </summary>
    public void SetEnabledSubCameras( bool bEnabled )
    {
        bool bEnable = true;
        if ( bEnable == true && m_kSubCamerasGO == null )
        {
            m_kSubCamerasGO = new List<GameObject>();
            Transform root = m_kGameCameras.transform.Find( "Scene Camera/Scene Camera All" );
            if ( root != null )
            {
                m_kCameraAll = root.GetComponent<Camera>();

                Transform[] tmp = root.GetComponentsInChildren<Transform>();
                if ( tmp != null && tmp.Length > 0 )
                {
                    for ( int i = 0 ; i < tmp.Length ; i++ )
                    {
                        if ( tmp[ i ] != root )
                            m_kSubCamerasGO.Add( tmp[ i ].gameObject );
                    }
                }
            }
        }

        if ( m_kSubCamerasGO != null )
        {
            m_kCameraAll.enabled = true;

            for ( int i = 0 ; i < m_kSubCamerasGO.Count ; i++ )
                m_kSubCamerasGO[ i ].SetActive( bEnabled );


            if ( bEnabled == true )
            {
                // Set global configs
                ConfigureAntiAlias();
                ConfigureFrameRate();
                ConfigureQualitySettingsLevel();
                ConfigureScreenFXs();
                ConfigureShadows();
            }
        }
    }


    /// <summary>
    /// Reacts to changes rather than recomputing each frame. Screen effects are reconfigured only
    /// when the "UI" screen appears or disappears, shadows only when the type changes or an update
    /// is forced, and preferences are written only when dirty.
    /// </summary>
    void Update()
    {
        if ( ScreenManager.Instance.exists( "UI" ) == false )
        {
            if ( m_bLastUICheck == true )
            {
                ConfigureScreenFXs();
                m_bLastUICheck = false;
            }
        }
        else
        {
            if ( m_bLastUICheck == false )
            {
                ConfigureScreenFXs();
                m_bLastUICheck = true;
            }
        }

        // find all meshes that can receive shadow and all models that can throw shadow
        if ( m_bNeedToCheckNewScene == true )
        {
            GameObject scene = GameObject.Find( "Arena" );
            // A missing arena, or the one already scanned, leaves the flag set so the search
            // repeats next frame.
            if ( scene != null && scene != m_kLastArenaChecked )
            {
                Transform find = scene.transform.Find( "Light_ambient" );
                if ( find != null )
                {
                    m_kMainDirectionalSceneLight = find.GetComponent<Light>();
                }

                find = scene.transform.Find( "ModelShadows" );
                if ( find != null )
                    m_kRealtimeModelShadowRenderers = find.GetComponentsInChildren<Renderer>();

                m_bNeedToCheckNewScene = false;
                // Forces ConfigureShadows below so the newly found light and renderers get the
                // current shadow settings in this same frame.
                m_bForceUpdate = true;
                m_kLastArenaChecked = scene;
            }

            ConfigureScreenFXs();
        }

        // detect change on shadow type
        if ( m_iPreviousShadowsTypeSetting != GlobalConfiguration.SHADOW_TYPE || m_bForceUpdate == true )
        {
            m_bDirty = true;
            ConfigureShadows();
            m_iPreviousShadowsTypeSetting = GlobalConfiguration.SHADOW_TYPE;
            m_bForceUpdate = false;
        }

        // store prefs if needed
        if ( m_bDirty == true )
        {
            // Create the JSON
            JSONClass prefs = new JSONClass();

            // Keys
            prefs.Add( KEY_ANTIALIAS, new JSONData( GlobalConfiguration.ANTIALIAS ) );
            prefs.Add( KEY_ANTIALIAS_ENABLED, new JSONData( GlobalConfiguration.ANTIALIAS_ENABLED ) );
            prefs.Add( KEY_QUALITY_SETTINGS_LEVEL, new JSONData( GlobalConfiguration.QUALITY_SETTINGS_LEVEL ) );
            prefs.Add( KEY_FIXED_TO_30_FPS, new JSONData( GlobalConfiguration.FIXED_TO_30_FPS ) );
            prefs.Add( KEY_SCREEN_FXS_ENABLED, new JSONData( GlobalConfiguration.SCREEN_FXS_ENABLED ) );
            prefs.Add( KEY_SHADOW_TYPE, new JSONData( GlobalConfiguration.SHADOW_TYPE ) );
            prefs.Add( KEY_POWER_SAVING_MODE, new JSONData( GlobalConfiguration.POWER_SAVING_MODE ) );

            // Same layout as SaveBatterySaveSettings, but stored under KEY_PREFS, which LoadPrefs
            // reads back when the instance is created.
            PlayerPrefs.SetString( KEY_PREFS, prefs.ToString() );
            PlayerPrefs.Save();

            m_bDirty = false;
        }
    }
}
