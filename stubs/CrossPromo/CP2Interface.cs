// Stand-in for the C# base class of the cross-promotion SDK's platform clients (CrossPromo2Android
// derives from it, CP2Manager calls it). Every member is abstract: the platform client supplies it.
using System;

public abstract class CP2Interface
{
	public abstract void InitCrossPromo(IntPtr androidActivity, string _gameCode, int _daysInstall, int _retention, int _level,
	                                    int _adzone, int _IAPCount, int _updateIntervalSec);
	public abstract void InitCrossPromo(string _gameCode, int _daysInstall, int _retention, int _level, int _adzone,
	                                    int _IAPCount, int _updateIntervalSec, string _language, string _country);
	public abstract void ShowBanner(bool _show);
	public abstract void FetchDataManually();
	public abstract void ShowInterstitial(bool _value);
	public abstract void ShowMoreGames(bool _value);
	public abstract void TriggerOnPause();
	public abstract void TriggerOnResume();
	public abstract void ShowContentType(int _type);
	public abstract void UpdateGameParams(int _daysInstall, int _retention, int _level, int _adzone, int _IAPCount);
	public abstract bool IsNewDataDownloaded();
	public abstract void updatePromotionCode();
	public abstract void subscribeEvents();
	public abstract void unsubscribeEvents();
}
