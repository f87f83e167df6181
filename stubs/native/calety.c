// Stand-in for the native "Calety" plugin library (libCalety.so) that the game calls through [DllImport("Calety")].
// zlib calls hand on to the system zlib (gzip streams and reading zip archives, with the traditional zip password).
// Store: nothing bought, payments not possible. Ads, analytics, Game Center, notifications, permissions, device
// utilities: they answer not available / not granted / not signed in, with empty values.
// XMPP chat: plain client that never connects. No native event is raised (the game passes no callback).
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <zlib.h>

#define EXPORT __attribute__((visibility("default")))

static char *dupstr(const char *s) { return s ? strdup(s) : NULL; }

// ---------------------------------------------------------------- core
EXPORT void CaletyLib_Initialise(void) {}
EXPORT void UnityInterface_Initialise(void (*cb)(const char *)) {}
EXPORT void DeltaTimer_Initialise(void) {}
EXPORT void NativeEventsManager_Initialise(const char *obj, const char *method) {}

// ---------------------------------------------------------------- zlib: gzip streams
static unsigned char *g_lastStream;	// result of the last GZip/UnGZip call, freed by ZLib_FreeLastStreamResult
static void setLastStream(unsigned char *p) { free(g_lastStream); g_lastStream = p; }

static int deflateAll(const unsigned char *in, int n, unsigned char **out, int *outn)
{
	z_stream s; memset(&s, 0, sizeof s); *out = NULL; *outn = 0;
	int r = deflateInit2(&s, Z_DEFAULT_COMPRESSION, Z_DEFLATED, 15 + 16, 8, Z_DEFAULT_STRATEGY);
	if (r != Z_OK) return r;
	uLong cap = deflateBound(&s, n);
	unsigned char *buf = malloc(cap);
	s.next_in = (Bytef *)in; s.avail_in = n; s.next_out = buf; s.avail_out = cap;
	r = deflate(&s, Z_FINISH);
	deflateEnd(&s);
	if (r != Z_STREAM_END) { free(buf); return r < 0 ? r : Z_BUF_ERROR; }
	*out = buf; *outn = (int)s.total_out;
	return Z_OK;
}

// Inflates gzip or zlib data (wbits 15+32) or raw deflate (wbits -15) into a growing buffer.
static int inflateAll(const unsigned char *in, int n, int wbits, unsigned char **out, int *outn)
{
	z_stream s; memset(&s, 0, sizeof s); *out = NULL; *outn = 0;
	int r = inflateInit2(&s, wbits);
	if (r != Z_OK) return r;
	size_t cap = n * 4 + 1024; unsigned char *buf = malloc(cap);
	s.next_in = (Bytef *)in; s.avail_in = n;
	do {
		if (s.total_out == cap) { cap *= 2; buf = realloc(buf, cap); }
		s.next_out = buf + s.total_out; s.avail_out = cap - s.total_out;
		r = inflate(&s, Z_NO_FLUSH);
	} while (r == Z_OK || (r == Z_BUF_ERROR && s.avail_out == 0));
	int total = (int)s.total_out;
	inflateEnd(&s);
	if (r != Z_STREAM_END) { free(buf); return r == Z_OK || r == Z_BUF_ERROR ? Z_DATA_ERROR : r; }
	*out = buf; *outn = total;
	return Z_OK;
}

static int giveStream(int r, unsigned char *buf, int n, unsigned char **out, int *outn)
{
	if (n > 0) setLastStream(buf); else free(buf);
	*out = n > 0 ? buf : NULL; *outn = n;
	return r;
}

EXPORT void ZLib_Initialise(void) {}
EXPORT void ZLib_FreeLastStreamResult(void) { setLastStream(NULL); }

EXPORT int ZLib_GZipByteStream(const unsigned char *in, int n, unsigned char **out, int *outn)
{
	unsigned char *buf; int len; int r = deflateAll(in, n, &buf, &len);
	return giveStream(r, buf, len, out, outn);
}

EXPORT int ZLib_UnGZipByteStream(const unsigned char *in, int n, unsigned char **out, int *outn)
{
	unsigned char *buf; int len; int r = inflateAll(in, n, 15 + 32, &buf, &len);
	return giveStream(r, buf, len, out, outn);
}

// Progressive compression: the whole input comes out of the first Next call, later calls give nothing.
static const unsigned char *g_gzIn; static int g_gzInSize, g_gzDone = 1;
EXPORT void ZLib_ProgressiveGZipStart(const unsigned char *in, int n) { g_gzIn = in; g_gzInSize = n; g_gzDone = 0; }
EXPORT int ZLib_ProgressiveGZipNext(unsigned char **out, int *outn)
{
	*out = NULL; *outn = 0;
	if (g_gzDone) return Z_STREAM_END;
	g_gzDone = 1;
	unsigned char *buf; int len; int r = deflateAll(g_gzIn, g_gzInSize, &buf, &len);
	return giveStream(r == Z_OK ? Z_STREAM_END : r, buf, len, out, outn);
}
EXPORT void ZLib_ProgressiveGZipEnd(void) { g_gzIn = NULL; g_gzDone = 1; }

// Progressive decompression: one chunk of up to 64 KiB per Next call, until the end of the stream.
static z_stream g_uz; static int g_uzOpen, g_uzDone = 1;
EXPORT void ZLib_ProgressiveUnGZipStart(const unsigned char *in, int n)
{
	if (g_uzOpen) inflateEnd(&g_uz);
	memset(&g_uz, 0, sizeof g_uz);
	g_uzOpen = inflateInit2(&g_uz, 15 + 32) == Z_OK;
	g_uz.next_in = (Bytef *)in; g_uz.avail_in = n; g_uzDone = !g_uzOpen;
}
EXPORT int ZLib_ProgressiveUnGZipNext(unsigned char **out, int *outn)
{
	*out = NULL; *outn = 0;
	if (g_uzDone) return Z_STREAM_END;
	unsigned char *buf = malloc(65536);
	g_uz.next_out = buf; g_uz.avail_out = 65536;
	int r = inflate(&g_uz, Z_NO_FLUSH);
	int len = 65536 - (int)g_uz.avail_out;
	if (r != Z_OK || len == 0) g_uzDone = 1;
	if (r == Z_BUF_ERROR && len == 0) r = Z_DATA_ERROR;	// input ended before the stream did
	return giveStream(r, buf, len, out, outn);
}
EXPORT void ZLib_ProgressiveUnGZipEnd(void) { if (g_uzOpen) inflateEnd(&g_uz); g_uzOpen = 0; g_uzDone = 1; }

// ---------------------------------------------------------------- zlib: zip archives
typedef struct { unsigned char *buf; long len; char *password; long cd; int count, index; long cur; } ZipFile;
static unsigned char g_zipHandle[8];
static unsigned char *g_lastZipRead;
static char g_zipInfo[1024];

static unsigned u16(const unsigned char *p) { return p[0] | p[1] << 8; }
static unsigned u32(const unsigned char *p) { return u16(p) | (unsigned)u16(p + 2) << 16; }
static ZipFile *zipOf(const unsigned char *h) { ZipFile *z; memcpy(&z, h, sizeof z); return z; }

EXPORT void ZLib_OpenZipFile(const char *path, const char *password, unsigned char **out, int *outn)
{
	*out = NULL; *outn = 0;
	FILE *f = path ? fopen(path, "rb") : NULL;
	if (!f) return;
	fseek(f, 0, SEEK_END); long len = ftell(f); fseek(f, 0, SEEK_SET);
	unsigned char *buf = malloc(len > 0 ? len : 1);
	long got = fread(buf, 1, len, f); fclose(f);
	long e = got - 22;
	while (e >= 0 && e >= got - 65557 && u32(buf + e) != 0x06054b50) e--;
	if (got != len || e < 0 || e < got - 65557 || u32(buf + e + 16) > (unsigned)e) { free(buf); return; }
	ZipFile *z = calloc(1, sizeof *z);
	z->buf = buf; z->len = len; z->password = dupstr(password);
	z->count = u16(buf + e + 10); z->cd = u32(buf + e + 16); z->index = -1;
	memcpy(g_zipHandle, &z, sizeof z);
	*out = g_zipHandle; *outn = sizeof z;
}

// Puts the entry at index i of the central directory as current and describes it as the game's JSON.
static const char *zipSelect(ZipFile *z, int i, long at)
{
	if (!z || i >= z->count || at + 46 > z->len || u32(z->buf + at) != 0x02014b50) {
		if (z) z->index = z->count;
		return "{\"result\":\"Z_EOF\"}";
	}
	const unsigned char *p = z->buf + at;
	z->index = i; z->cur = at;
	int nlen = u16(p + 28); char name[512];
	if (nlen > 511) nlen = 511;
	memcpy(name, p + 46, nlen); name[nlen] = 0;
	for (char *c = name; *c; c++) if (*c == '"' || *c == '\\') *c = '_';
	snprintf(g_zipInfo, sizeof g_zipInfo, "{\"result\":\"Z_OK\",\"fileInfo\":{\"filename\":\"%s\",\"compressedSize\":%u,\"uncompressedSize\":%u,\"crc\":%d}}",
		name, u32(p + 20), u32(p + 24), (int)u32(p + 16));
	return g_zipInfo;
}
static long zipNext(ZipFile *z) { const unsigned char *p = z->buf + z->cur; return z->cur + 46 + u16(p + 28) + u16(p + 30) + u16(p + 32); }

EXPORT const char *ZLib_ZipFileMoveToFirstEntry(const unsigned char *h) { ZipFile *z = zipOf(h); return zipSelect(z, 0, z ? z->cd : 0); }
EXPORT const char *ZLib_ZipFileMoveToNextEntry(const unsigned char *h)
{
	ZipFile *z = zipOf(h);
	if (!z || z->index < 0 || z->index >= z->count) return "{\"result\":\"Z_EOF\"}";
	return zipSelect(z, z->index + 1, zipNext(z));
}
EXPORT const char *ZLib_ZipFileLocateEntry(const unsigned char *h, const char *fileName)
{
	ZipFile *z = zipOf(h);
	size_t n = fileName ? strlen(fileName) : 0;
	long at = z ? z->cd : 0;
	for (int i = 0; z && i < z->count && at + 46 <= z->len && u32(z->buf + at) == 0x02014b50; i++) {
		z->cur = at;
		if (u16(z->buf + at + 28) == n && memcmp(z->buf + at + 46, fileName, n) == 0) return zipSelect(z, i, at);
		at = zipNext(z);
	}
	return "{\"result\":\"Z_NOT_FOUND\"}";
}

// Reads the current entry (stored or deflated, with the traditional zip password); a wrong password or damaged
// data fails the CRC check and gives a negative zlib code as the size.
EXPORT void ZLib_ZipReadCurrentEntry(const unsigned char *h, int maxSize, unsigned char **out, int *outn)
{
	ZipFile *z = zipOf(h); *out = NULL; *outn = Z_DATA_ERROR;
	if (!z || z->index < 0 || z->index >= z->count) return;
	const unsigned char *p = z->buf + z->cur;
	unsigned flags = u16(p + 8), method = u16(p + 10), crc = u32(p + 16), csize = u32(p + 20), usize = u32(p + 24);
	long lo = u32(p + 42);
	if (lo + 30 > z->len || u32(z->buf + lo) != 0x04034b50) return;
	long data = lo + 30 + u16(z->buf + lo + 26) + u16(z->buf + lo + 28);
	if (data + (long)csize > z->len || (method != 0 && method != 8)) return;
	unsigned char *src = malloc(csize + 1);
	memcpy(src, z->buf + data, csize);
	long skip = 0;
	if (flags & 1) {
		if (!z->password || !*z->password || csize < 12) { free(src); return; }
		const z_crc_t *t = get_crc_table();
		uint32_t k0 = 305419896, k1 = 591751049, k2 = 878082192;
#define ZKEYS(c) (k0 = t[(k0 ^ (c)) & 0xff] ^ (k0 >> 8), k1 = (k1 + (k0 & 0xff)) * 134775813 + 1, k2 = t[(k2 ^ (k1 >> 24)) & 0xff] ^ (k2 >> 8))
		for (const char *c = z->password; *c; c++) ZKEYS((unsigned char)*c);
		for (unsigned i = 0; i < csize; i++) {
			unsigned tmp = (k2 | 2) & 0xffff;
			src[i] ^= (unsigned char)((tmp * (tmp ^ 1)) >> 8);
			ZKEYS(src[i]);
		}
#undef ZKEYS
		skip = 12;
	}
	unsigned char *buf = NULL; int len = 0, r = Z_OK;
	if (method == 0) { len = csize - skip; buf = malloc(len + 1); memcpy(buf, src + skip, len); }
	else r = inflateAll(src + skip, csize - skip, -15, &buf, &len);
	free(src);
	if (r != Z_OK) { *outn = r; return; }
	if ((unsigned)len != usize || crc32(0, buf, len) != crc) { free(buf); *outn = Z_DATA_ERROR; return; }
	if (maxSize >= 0 && len > maxSize) len = maxSize;
	free(g_lastZipRead); g_lastZipRead = buf;
	*out = buf; *outn = len;
}
EXPORT void ZLib_ZipFreeLastStreamResult(void) { free(g_lastZipRead); g_lastZipRead = NULL; }
EXPORT void ZLib_CloseZipFile(const unsigned char *h)
{
	ZipFile *z = zipOf(h);
	if (!z) return;
	free(z->buf); free(z->password); free(z);
}

// ---------------------------------------------------------------- notifications (Android branch)
EXPORT void Notifications_Initialise(void) {}
EXPORT void Notifications_Deinitialise(void) {}
EXPORT void Notifications_SetNotificationsEnabled(int enabled) {}
EXPORT void Notifications_ScheduleNotification(const char *sku, const char *body, const char *action, int timeLeft) {}
EXPORT void Notifications_CancelNotification(const char *sku) {}
EXPORT void Notifications_CancelAllNotifications(void) {}
EXPORT void Notifications_CheckGCMRegistryID(void) {}
EXPORT void Notifications_SetNotificationIcons(const char *icon, const char *smallIcon, unsigned argb) {}

// ---------------------------------------------------------------- Game Center: never signed in
EXPORT void GameCenter_Initialise(const char *achievementsJSON) {}
EXPORT void GameCenter_Authenticate(void) {}
EXPORT void GameCenter_Unauthenticate(void) {}
EXPORT int GameCenter_CheckIfAuthenticated(void) { return 0; }
EXPORT void GameCenter_GetUserToken(void) {}
EXPORT void GameCenter_LaunchGameCenterApp(void) {}
EXPORT void GameCenter_ShowAchievements(void) {}
EXPORT void GameCenter_ShowLeaderboards(void) {}
EXPORT void GameCenter_ReportAchievement(const char *sku, int amount) {}
EXPORT void GameCenter_ReportAchievementTotal(const char *sku, int total) {}
EXPORT void GameCenter_ReportLeaderboardScore(const char *sku, int score) {}
EXPORT void GameCenter_RequestAchievementsInfo(void) {}
EXPORT void GameCenter_RequestLeaderboardScoreAndRank(const char *sku) {}
EXPORT void GameCenter_ResetAchievements(void) {}

// ---------------------------------------------------------------- XMPP chat: no connection
EXPORT void XMPPClient_Initialise(void) {}
EXPORT void XMPPClient_Deinitialise(void) {}
EXPORT void XMPPClient_Connect(const char *host, int port, const char *domain, const char *resource, double pingSec) {}
EXPORT void XMPPClient_Disconnect(void) {}
EXPORT void XMPPClient_Reconnect(void) {}
EXPORT void XMPPClient_SetProxyConnection(const char *url, int port) {}
EXPORT void XMPPClient_Login(const char *user, const char *password, const char *nick) {}
EXPORT void XMPPClient_JoinRoom(const char *room, const char *conference) {}
EXPORT void XMPPClient_LeaveRoom(const char *room, const char *conference) {}
EXPORT void XMPPClient_SendMessage(const char *room, const char *conference, const char *message) {}
EXPORT void XMPPClient_ChangeNickName(const char *nick) {}
EXPORT void XMPPClient_Update(void) {}

// ---------------------------------------------------------------- device utilities: empty values
EXPORT void DeviceUtils_Initialise(void) {}
EXPORT const char *DeviceUtils_GetExternalStorage(void) { return ""; }
EXPORT void DeviceUtils_OpenExternalURL(const char *url) {}
EXPORT const char *DeviceUtils_CheckAndroidOpenedBy(void) { return ""; }
EXPORT const char *DeviceUtils_GetCurrentInternetTechnology(void) { return ""; }
EXPORT const char *DeviceUtils_GetDeviceCountryCode(void) { return ""; }
EXPORT const char *DeviceUtils_GetDeviceLanguage(void) { return ""; }
EXPORT int DeviceUtils_GetDeviceSDK(void) { return 0; }
EXPORT int DeviceUtils_CheckEmailAccountAvailable(void) { return 0; }

// ---------------------------------------------------------------- store (billing): nothing bought, never paid
EXPORT void Store_Initialise(const char **skus, int count) {}
EXPORT void Store_Update(void) {}
EXPORT void Store_RequestProduct(const char *sku) {}
EXPORT void Store_ConsumeProduct(const char *productData, const char *signature) {}
EXPORT int Store_CanMakePayments(void) { return 0; }
EXPORT void Store_onReceivedPublicKey(const char *key) {}

// ---------------------------------------------------------------- Android permissions: not granted
EXPORT void AndroidPermissions_Initialise(void) {}
EXPORT int AndroidPermissions_IsPermissionGranted(const char *permission) { return 0; }
EXPORT int AndroidPermissions_HasBeenRefusedPreviously(const char *permission) { return 0; }
EXPORT void AndroidPermissions_RequestPermission(const char *permission) {}
EXPORT void AndroidPermissions_OpenPermissionSettings(void) {}

// ---------------------------------------------------------------- analytics and ads: not available
EXPORT void Flurry_Initialise(const char *apiKey, const char *version, const char *userId) {}
EXPORT void Flurry_StartSession(void) {}
EXPORT void Flurry_EndSession(void) {}
EXPORT void Flurry_CacheInterstitial(const char *adSpace) {}
EXPORT void Flurry_ShowInterstitial(const char *adSpace) {}
EXPORT int Flurry_LogEvent(const char *name, const char *jsonParams, int timed) { return 0; }	// FlurryEventFailed
EXPORT void Flurry_EndTimedEvent(const char *name, const char *jsonParams) {}

EXPORT void ChartBoost_Initialise(const char *appId, const char *appSignature) {}
EXPORT void ChartBoost_CacheInterstitial(const char *location) {}
EXPORT void ChartBoost_CacheMoreApps(const char *location) {}
EXPORT void ChartBoost_CacheRewardedVideo(const char *location) {}
EXPORT void ChartBoost_ShowInterstitial(const char *location) {}
EXPORT void ChartBoost_ShowMoreApps(const char *location) {}
EXPORT void ChartBoost_ShowRewardedVideo(const char *location) {}

EXPORT void AdColony_Initialise(const char *appId, const char **zoneIds, int zoneCount) {}
EXPORT void AdColony_CacheVideoAd(const char *zone) {}
EXPORT void AdColony_CacheRewardedVideoAd(const char *zone) {}
EXPORT void AdColony_ShowVideoAd(const char *zone) {}
EXPORT void AdColony_ShowRewardedVideoAd(const char *zone) {}
