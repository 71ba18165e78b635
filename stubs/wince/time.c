/* Stand-in for coredll's time conversions: FILETIME (100ns since 1601) and SYSTEMTIME. */
#define _GNU_SOURCE
#include "wince.h"
#include <time.h>
#include <string.h>

typedef struct { uint16_t year, month, dow, day, hour, minute, second, ms; } SYSTEMTIME;
#define EPOCH_DIFF 11644473600LL

static long long ft_get(const uint32_t *ft) { return (long long)ft[1] << 32 | ft[0]; }
static void ft_set(uint32_t *ft, long long v) { ft[0] = (uint32_t)v; ft[1] = (uint32_t)(v >> 32); }

BOOL FileTimeToSystemTime(const uint32_t *ft, SYSTEMTIME *st)
{
	long long v = ft_get(ft);
	time_t secs = v / 10000000LL - EPOCH_DIFF;
	struct tm tm;
	gmtime_r(&secs, &tm);
	st->year = tm.tm_year + 1900;
	st->month = tm.tm_mon + 1;
	st->dow = tm.tm_wday;
	st->day = tm.tm_mday;
	st->hour = tm.tm_hour;
	st->minute = tm.tm_min;
	st->second = tm.tm_sec;
	st->ms = (v / 10000) % 1000;
	return 1;
}

BOOL SystemTimeToFileTime(const SYSTEMTIME *st, uint32_t *ft)
{
	struct tm tm;
	memset(&tm, 0, sizeof tm);
	tm.tm_year = st->year - 1900;
	tm.tm_mon = st->month - 1;
	tm.tm_mday = st->day;
	tm.tm_hour = st->hour;
	tm.tm_min = st->minute;
	tm.tm_sec = st->second;
	ft_set(ft, ((long long)timegm(&tm) + EPOCH_DIFF) * 10000000LL + st->ms * 10000LL);
	return 1;
}

static long long utc_offset(time_t t)	/* seconds local time is ahead of UTC */
{
	struct tm tm;
	localtime_r(&t, &tm);
	return tm.tm_gmtoff;
}

BOOL FileTimeToLocalFileTime(const uint32_t *ft, uint32_t *local)
{
	long long v = ft_get(ft);
	ft_set(local, v + utc_offset(v / 10000000LL - EPOCH_DIFF) * 10000000LL);
	return 1;
}

BOOL LocalFileTimeToFileTime(const uint32_t *local, uint32_t *ft)
{
	long long v = ft_get(local);
	ft_set(ft, v - utc_offset(v / 10000000LL - EPOCH_DIFF) * 10000000LL);
	return 1;
}
