/*
 * Lazily created singleton for out-of-sync logging. LogFileName makes sure the OoSLogs storage
 * directory exists and returns a dated JSON file name.
 */
using System.IO;

public class LogManager
{
	private static readonly string LOG_FOLDER = "OoSLogs";

	private StreamWriter mCurrentLogFile;

	private static LogManager sInstance;

	public static LogManager Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new LogManager();
			}
			return sInstance;
		}
	}

	private string LogFileName(string _date)
	{
		string text = LOG_FOLDER;
		string deviceStoragePath = FileUtils.GetDeviceStoragePath(text, CaletyConstants.DESKTOP_DEVICE_STORAGE_PATH_SIMULATED);
		if (!Directory.Exists(deviceStoragePath))
		{
			Directory.CreateDirectory(deviceStoragePath);
		}
		// The result is relative to the folder name and does not include the storage path, e.g.
		// _date "x" gives "OoSLogs/OoSLogs_x.json".
		return string.Format("{0}/OoSLogs_{1}.json", text, _date);
	}

	public void logOoS<T1, T2>(string _action, string _value, T1 _excpected, T2 _having)
	{
	}
}
