// Stand-in for the native cross-promotion plugin library (libcrossPromoUnity.so) that the game calls through
// [DllImport("crossPromoUnity")]. Cross-promotion is not available: banners, interstitials and the more-games
// screen never show, no data is downloaded, and the registered callbacks are kept but never raised.
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

typedef void (*Callback)(void);
static Callback g_callbacks[14];	// one slot per crosspromo_registerCallback_* below
static char *g_gameParam, *g_downloadURL;
static void setstr(char **dst, const char *s) { free(*dst); *dst = s ? strdup(s) : NULL; }

EXPORT void UnityWrapperInitCrossPromo(void *activity, const char *appName, const char *appVersion, const char *gameCode,
	const char *store, int updateInterval, const char *param) { setstr(&g_gameParam, param); }
EXPORT void UnityWrapperShowBanner(void) {}
EXPORT void UnityWrapperHideBanner(void) {}
EXPORT void UnityWrapperDownloadData(void) {}
EXPORT void UnityWrapperForceDownloadData(void) {}
EXPORT void UnityWrapperShowInterstitial(void) {}
EXPORT void UnityWrapperShowMoreGames(void) {}
EXPORT void UnityWrapperUpdateGameParam(const char *param) { setstr(&g_gameParam, param); }
EXPORT void UnityWrapperUpdateDownloadURL(const char *url) { setstr(&g_downloadURL, url); }
EXPORT void UnityWrapperTriggerOnPause(void) {}
EXPORT void UnityWrapperTriggerOnResume(void) {}

#define REGISTER(name, slot) EXPORT void crosspromo_registerCallback_##name(Callback cb) { g_callbacks[slot] = cb; }
REGISTER(moreGamesOpened, 0)
REGISTER(moreGamesClosed, 1)
REGISTER(bannerOpened, 2)
REGISTER(bannerClosed, 3)
REGISTER(interstitialOpened, 4)
REGISTER(interstitialClosed, 5)
REGISTER(moreGamesContinuedToURL, 6)
REGISTER(interstitialContinuedToURL, 7)
REGISTER(bannerContinuedToURL, 8)
REGISTER(noSpaceForNewData, 9)
REGISTER(inGameLocation, 10)
REGISTER(downloadedCompletion, 11)
REGISTER(CrossPromoInitialized, 12)
REGISTER(connectivityIssue, 13)
