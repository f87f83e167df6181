// Stand-in for the native cross-promotion plugin library (libcrossPromoUnity.so) that the game calls through
// [DllImport("crossPromoUnity")]. Cross-promotion is not available: banners, interstitials and the more-games
// screen never show, no data is downloaded, and the registered callbacks are never raised.
#define EXPORT __attribute__((visibility("default")))

typedef void (*Callback)(void);

EXPORT void UnityWrapperInitCrossPromo(void *activity, const char *appName, const char *appVersion, const char *gameCode,
	const char *store, int updateInterval, const char *param) {}
EXPORT void UnityWrapperShowBanner(void) {}
EXPORT void UnityWrapperHideBanner(void) {}
EXPORT void UnityWrapperDownloadData(void) {}
EXPORT void UnityWrapperForceDownloadData(void) {}
EXPORT void UnityWrapperShowInterstitial(void) {}
EXPORT void UnityWrapperShowMoreGames(void) {}
EXPORT void UnityWrapperUpdateGameParam(const char *param) {}
EXPORT void UnityWrapperUpdateDownloadURL(const char *url) {}
EXPORT void UnityWrapperTriggerOnPause(void) {}
EXPORT void UnityWrapperTriggerOnResume(void) {}

#define REGISTER(name) EXPORT void crosspromo_registerCallback_##name(Callback cb) {}
REGISTER(moreGamesOpened)
REGISTER(moreGamesClosed)
REGISTER(bannerOpened)
REGISTER(bannerClosed)
REGISTER(interstitialOpened)
REGISTER(interstitialClosed)
REGISTER(moreGamesContinuedToURL)
REGISTER(interstitialContinuedToURL)
REGISTER(bannerContinuedToURL)
REGISTER(noSpaceForNewData)
REGISTER(inGameLocation)
REGISTER(downloadedCompletion)
REGISTER(CrossPromoInitialized)
REGISTER(connectivityIssue)
