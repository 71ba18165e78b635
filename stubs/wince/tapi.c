/* Stand-in for the phone: the TAPI line and phone calls (coredll, cellcore), the PocketOutlook helper
   (MonitorTapi, GetHline, GetVoiceMailNumber, MonitorTapiPhone), the call log (phone.dll) and the
   missed-call icon (shellstuff). A call runs through the TAPI call states, posted to the monitoring
   window as the messages Tapi.WndProc reads (0x400 + callback message, lParam -> four ints). What the
   network does comes in as lines of the file (or FIFO) named by WINCE_PHONE:
       ring <number>    an incoming call rings from number
       answer           the far end answers the call being placed
       hangup           the far end hangs up (the call talking, or the one ringing or being placed)
   What the handset does (dial, answer, drop, unhold, dtmf, volume) goes to the device log. An ended call
   is added to device/calllog.txt. The radio is on and registered at home. */
#define _GNU_SOURCE
#include "wince.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>
#include <unistd.h>
#include <time.h>
#include <sys/time.h>
#include <sys/stat.h>

#define LINE_CALLINFO 1
#define LINE_CALLSTATE 2
#define LINE_LINEDEVSTATE 8
#define PHONE_STATE 18
#define S_IDLE 0x1
#define S_OFFERING 0x2
#define S_DIALING 0x10
#define S_CONNECTED 0x100
#define S_PROCEEDING 0x200
#define S_ONHOLD 0x400
#define S_DISCONNECTED 0x4000
#define HLINE 0x5000
#define HPHONE 0x5100

typedef struct { uint32_t h; int state; int outbound; int answered; char number[64]; long long start; } Call;
static Call calls[8];
static uint32_t next_call = 0x8000;
static uint32_t line_hwnd, phone_hwnd;
static int volume = 3, missed_icon;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_t network;

static long long filetime_now(void)	/* 100ns since 1601, UTC */
{
	struct timeval tv;
	gettimeofday(&tv, NULL);
	return ((long long)tv.tv_sec + 11644473600LL) * 10000000LL + tv.tv_usec * 10LL;
}

static void post_params(uint32_t hwnd, int msg, int32_t p0, int32_t p1, int32_t p2, int32_t p3)
{
	if (!hwnd)
		return;
	int32_t *p = arena_alloc(16);
	p[0] = p0; p[1] = p1; p[2] = p2; p[3] = p3;
	post_message(hwnd, 0x400 + msg, 0, (intptr_t)p, 1);
}

static void set_state(Call *c, int state)
{
	c->state = state;
	post_params(line_hwnd, LINE_CALLSTATE, c->h, state, 0, 0);
}

static Call *find(uint32_t h)
{
	for (int i = 0; i < 8; i++)
		if (calls[i].h && calls[i].h == h)
			return &calls[i];
	return NULL;
}

static Call *new_call(const char *number, int outbound)
{
	for (int i = 0; i < 8; i++)
		if (!calls[i].h) {
			Call *c = &calls[i];
			memset(c, 0, sizeof *c);
			c->h = ++next_call;
			c->outbound = outbound;
			snprintf(c->number, sizeof c->number, "%s", number ? number : "");
			c->start = filetime_now();
			return c;
		}
	return NULL;
}

/* the digits of a phone number, at most 63 */
static void digits_of(const char *number, char *out)
{
	char *o = out;
	for (const char *p = number; *p && o < out + 63; p++)
		if (*p >= '0' && *p <= '9')
			*o++ = *p;
	*o = 0;
}

/* the name the phone shows for a number: the contact that has it, from the contacts database */
static void contact_name(const char *number, char *name, size_t size)
{
	char digits[64], line[2048];
	digits_of(number, digits);
	name[0] = 0;
	FILE *f = fopen(device_file("Contacts Database.txt"), "r");
	if (!f || !digits[0]) {
		if (f)
			fclose(f);
		return;
	}
	int first = 1;
	while (!name[0] && fgets(line, sizeof line, f)) {
		if (first || line[0] == '#') {
			first = 0;
			continue;
		}
		line[strcspn(line, "\r\n")] = 0;
		char *save = line, *cell, *fileas = NULL;
		for (int c = 0; (cell = strsep(&save, "\t")); c++) {
			if (c == 1)
				fileas = cell;
			char only[64];
			digits_of(cell, only);
			if (c > 1 && fileas && !strcmp(only, digits))
				snprintf(name, size, "%s", fileas);
		}
	}
	fclose(f);
}

/* ends a call: disconnected, idle, and a line in the call log */
static void end_call(Call *c)
{
	int type = c->outbound ? 2 : c->answered ? 1 : 0;	/* outgoing, incoming, missed */
	char name[128];
	contact_name(c->number, name, sizeof name);
	FILE *f = fopen(device_file("calllog.txt"), "a");
	if (f) {
		fprintf(f, "%s\t%lld\t%lld\t%s\t%s\n", type == 2 ? "outgoing" : type == 1 ? "incoming" : "missed",
			c->start, filetime_now(), c->number, name);
		fclose(f);
	}
	if (type == 0)
		missed_icon = 1;
	set_state(c, S_DISCONNECTED);
	set_state(c, S_IDLE);
}

static Call *with_state(int states)
{
	for (int i = 0; i < 8; i++)
		if (calls[i].h && (calls[i].state & states))
			return &calls[i];
	return NULL;
}

static void *listen_network(void *arg)
{
	const char *name = getenv("WINCE_PHONE");
	FILE *f = NULL;
	char line[256];
	for (;;) {
		if (!f && name && *name)
			f = fopen(name, "r");
		if (f) {	/* a file that was emptied is read again from its start */
			struct stat st;
			if (fstat(fileno(f), &st) == 0 && S_ISREG(st.st_mode) && st.st_size < ftell(f))
				fseek(f, 0, SEEK_SET);
		}
		if (!f || !fgets(line, sizeof line, f)) {
			if (f)
				clearerr(f);
			usleep(100000);
			continue;
		}
		line[strcspn(line, "\r\n")] = 0;
		pthread_mutex_lock(&lock);
		if (!strncmp(line, "ring ", 5)) {
			Call *c = new_call(line + 5, 0);
			if (c) {
				set_state(c, S_OFFERING);
				post_params(line_hwnd, LINE_LINEDEVSTATE, 0, 0x2, 0, 1);
			}
		} else if (!strcmp(line, "answer")) {
			Call *c = with_state(S_DIALING | S_PROCEEDING);
			if (c) {
				c->answered = 1;
				set_state(c, S_CONNECTED);
			}
		} else if (!strcmp(line, "hangup")) {
			Call *c = with_state(S_CONNECTED);
			if (!c)
				c = with_state(S_OFFERING | S_DIALING | S_PROCEEDING | S_ONHOLD);
			if (c)
				end_call(c);
		}
		pthread_mutex_unlock(&lock);
	}
	return NULL;
}

/* PocketOutlook helper */
HANDLE MonitorTapi(HANDLE hwnd)
{
	pthread_mutex_lock(&lock);
	line_hwnd = (uint32_t)(uintptr_t)hwnd;
	if (!network)
		pthread_create(&network, NULL, listen_network, NULL);
	pthread_mutex_unlock(&lock);
	return (HANDLE)0x5001;
}
void UnmonitorTapi(HANDLE p) { line_hwnd = 0; }
HANDLE GetHline(HANDLE p) { return (HANDLE)HLINE; }

int GetVoiceMailNumber(char *number)
{
	FILE *f = fopen(device_file("voicemail-number.txt"), "r");
	if (!f)
		return 1;
	char line[50] = "";
	if (!fgets(line, sizeof line, f))
		line[0] = 0;
	fclose(f);
	line[strcspn(line, "\r\n")] = 0;
	strcpy(number, line);
	return line[0] ? 0 : 1;
}

HANDLE MonitorTapiPhone(HANDLE hwnd, HANDLE *hphone, const char *app, BOOL owner)
{
	if (!owner)
		phone_hwnd = (uint32_t)(uintptr_t)hwnd;
	*hphone = (HANDLE)HPHONE;
	return (HANDLE)(uintptr_t)(owner ? 0x5102 : 0x5101);
}
void UnmonitorTapiPhone(HANDLE p) { if (p == (HANDLE)0x5101) phone_hwnd = 0; }

/* line */
int lineSetStatusMessages(HANDLE line, uint32_t states, uint32_t addr) { return 0; }
int lineGetStatusMessages(HANDLE line, uint32_t *states, uint32_t *addr) { *states = 0; *addr = 0; return 0; }
int lineGetRegisterStatus(HANDLE line, uint32_t *reg) { *reg = 5; return 0; }	/* home; it is synchronous: zero is success */
int lineGetEquipmentState(HANDLE line, uint32_t *equip, uint32_t *radio) { *equip = 5; *radio = 2; return 0; }
int lineSetEquipmentState(HANDLE line, uint32_t state) { return 0; }
int lineGetRadioPresence(HANDLE line, uint32_t *presence) { *presence = 1; return 0; }
int lineGetMuteState(HANDLE line, uint32_t *state) { *state = 2; return 0; }
int lineSetMuteState(HANDLE line, uint32_t state) { wlog("mute %s", state == 1 ? "on" : "off"); return 0; }
int lineGetLineDevStatus(HANDLE line, void *status) { return 0; }
int SHGetSpeakerMode(int *mode) { *mode = 0; return 0; }

/* LINECALLLIST: dwTotalSize, dwNeededSize, dwUsedSize, dwCallsNumEntries, dwCallsSize, dwCallsOffset, handles */
int lineGetNewCalls(HANDLE line, uint32_t addr, uint32_t select, uint32_t *list)
{
	pthread_mutex_lock(&lock);
	uint32_t n = 0;
	for (int i = 0; i < 8; i++)
		if (calls[i].h && calls[i].state != S_IDLE)
			n++;
	list[1] = 24 + 4 * n;
	list[3] = list[4] = list[5] = 0;
	if (list[0] >= list[1]) {
		list[2] = list[1];
		list[3] = n;
		list[4] = 4 * n;
		list[5] = 24;
		int k = 0;
		for (int i = 0; i < 8; i++)
			if (calls[i].h && calls[i].state != S_IDLE)
				list[6 + k++] = calls[i].h;
	} else
		list[2] = 24;
	pthread_mutex_unlock(&lock);
	return 0;
}

int lineGetConfRelatedCalls(HANDLE call, uint32_t *list) { return -1; }

int tapiRequestMakeCall(const char *dest, const char *app, const char *called, const char *comment)
{
	wlog("dial %s", dest ? dest : "");
	pthread_mutex_lock(&lock);
	Call *c = new_call(dest, 1);
	if (c) {
		set_state(c, S_DIALING);
		set_state(c, S_PROCEEDING);
	}
	pthread_mutex_unlock(&lock);
	return c ? 0 : -1;
}

int lineAnswer(HANDLE hcall, const char *info, uint32_t size)
{
	pthread_mutex_lock(&lock);
	Call *c = find((uint32_t)(uintptr_t)hcall);
	if (c) {
		wlog("answer %s", c->number);
		for (int i = 0; i < 8; i++)
			if (&calls[i] != c && calls[i].h && calls[i].state == S_CONNECTED)
				set_state(&calls[i], S_ONHOLD);
		c->answered = 1;
		set_state(c, S_CONNECTED);
	}
	pthread_mutex_unlock(&lock);
	return c ? 0 : -1;
}

int lineDrop(HANDLE hcall, const char *info, uint32_t size)
{
	pthread_mutex_lock(&lock);
	Call *c = find((uint32_t)(uintptr_t)hcall);
	if (c && c->state != S_IDLE && c->state != S_DISCONNECTED) {
		wlog("drop %s", c->number);
		end_call(c);
	}
	pthread_mutex_unlock(&lock);
	return c ? 0 : -1;
}

int lineUnhold(HANDLE hcall)
{
	pthread_mutex_lock(&lock);
	Call *c = find((uint32_t)(uintptr_t)hcall);
	if (c) {
		wlog("unhold %s", c->number);
		for (int i = 0; i < 8; i++)
			if (&calls[i] != c && calls[i].h && calls[i].state == S_CONNECTED)
				set_state(&calls[i], S_ONHOLD);
		set_state(c, S_CONNECTED);
	}
	pthread_mutex_unlock(&lock);
	return c ? 0 : -1;
}

int lineGenerateDigits(HANDLE hcall, uint32_t mode, const WCHAR *digits, uint32_t duration)
{
	char *s = utf16_to_utf8(digits, -1);
	wlog("dtmf %s", s);
	free(s);
	return 0;
}

int lineDeallocateCall(HANDLE hcall)
{
	pthread_mutex_lock(&lock);
	Call *c = find((uint32_t)(uintptr_t)hcall);
	if (c && c->state == S_IDLE)
		c->h = 0;
	pthread_mutex_unlock(&lock);
	return 0;
}

/* LINECALLSTATUS: dwTotalSize, dwNeededSize, dwUsedSize, dwCallState, ... tStateEntryTime */
int lineGetCallStatus(HANDLE hcall, uint32_t *status)
{
	pthread_mutex_lock(&lock);
	Call *c = find((uint32_t)(uintptr_t)hcall);
	if (c) {
		status[1] = status[2] = 56;
		status[3] = c->state;
	}
	pthread_mutex_unlock(&lock);
	return c ? 0 : -1;
}

/* LINECALLINFO: media mode at 32, origin at 80, caller id size/offset at 112/116, called id at 132/136 */
int lineGetCallInfo(HANDLE hcall, uint8_t *info)
{
	pthread_mutex_lock(&lock);
	Call *c = find((uint32_t)(uintptr_t)hcall);
	uint32_t total = *(uint32_t *)info;
	if (c) {
		int n = strlen(c->number);
		uint32_t need = 296 + (n + 1) * 2;
		*(uint32_t *)(info + 4) = need;
		if (total >= need) {
			*(uint32_t *)(info + 8) = need;
			*(uint32_t *)(info + 32) = 0x4;				/* interactive voice */
			*(uint32_t *)(info + 80) = c->outbound ? 0x1 : 0x80;	/* outbound, inbound */
			WCHAR *w = (WCHAR *)(info + 296);
			for (int i = 0; i <= n; i++)
				w[i] = (unsigned char)c->number[i];
			*(uint32_t *)(info + (c->outbound ? 132 : 112)) = (n + 1) * 2;
			*(uint32_t *)(info + (c->outbound ? 136 : 116)) = 296;
		}
	}
	pthread_mutex_unlock(&lock);
	return c ? 0 : -1;
}

/* phone */
int phoneSetStatusMessages(HANDLE phone, uint32_t states, uint32_t modes, uint32_t bstates) { return 0; }
int phoneGetVolume(HANDLE phone, uint32_t dev, int *v) { *v = volume; return 0; }
int phoneSetVolume(HANDLE phone, uint32_t dev, int v)
{
	volume = v;
	wlog("volume %d", v);
	post_params(phone_hwnd, PHONE_STATE, 0, 0x400, 0, 0);
	return 0;
}
int phoneGetStatus(HANDLE phone, void *status) { return 0; }
int phoneGetHookSwitch(HANDLE phone, uint32_t *dev) { *dev = 0; return 0; }
int phoneSetHookSwitch(HANDLE phone, uint32_t dev, uint32_t mode) { return 0; }

/* shellstuff: the missed-call icon */
BOOL MissedCallIconVisible(void) { return missed_icon; }
void RemoveMissedCallIcon(void) { if (missed_icon) wlog("missed-call icon removed"); missed_icon = 0; }

/* phone.dll call log: device/calllog.txt, a line a call: type, start, end (FILETIME), number, name of the contact */
typedef struct { FILE *f; } Log;

int PhoneOpenCallLog(HANDLE *h)
{
	FILE *f = fopen(device_file("calllog.txt"), "r");
	if (!f) {
		*h = NULL;
		return -1;
	}
	HANDLE handle;
	Log *log = obj_new(K_MODULE + 1, sizeof(Log), &handle);
	log->f = f;
	*h = handle;
	return 0;
}

int PhoneCloseCallLog(HANDLE h)
{
	Log *log = obj_get(h, K_MODULE + 1);
	if (!log)
		return -1;
	fclose(log->f);
	obj_delete(h);
	return 0;
}

static void *wide(const char *s)
{
	if (!s || !*s)
		return NULL;
	int n = strlen(s);
	WCHAR *w = arena_alloc((n + 1) * 2);
	for (int i = 0; i <= n; i++)
		w[i] = (unsigned char)s[i];
	return w;
}

/* CallLogEntry as the program lays it out: cbSize, start, end, iom, flags, cidt, then four string pointers */
int PhoneGetCallLogEntry(HANDLE h, uint8_t *entry)
{
	Log *log = obj_get(h, K_MODULE + 1);
	char line[512];
	if (!log || !fgets(line, sizeof line, log->f))
		return -1;
	line[strcspn(line, "\r\n")] = 0;
	char *save = line, *type = strsep(&save, "\t"), *start = strsep(&save, "\t"), *end = strsep(&save, "\t");
	char *number = strsep(&save, "\t"), *name = strsep(&save, "\t");
	long long s = start ? atoll(start) : 0, e = end ? atoll(end) : 0;
	memcpy(entry + 4, &s, 8);
	memcpy(entry + 12, &e, 8);
	*(int32_t *)(entry + 20) = !strcmp(type, "outgoing") ? 2 : !strcmp(type, "incoming") ? 1 : 0;
	*(int32_t *)(entry + 24) = 0;
	*(int32_t *)(entry + 28) = number && *number ? 2 : 0;
	*(void **)(entry + 32) = wide(number);
	*(void **)(entry + 40) = wide(name);
	*(void **)(entry + 48) = NULL;
	*(void **)(entry + 56) = NULL;
	return 0;
}

/* a fresh phone, as after the device restarts: no calls, no missed-call icon (the tests start each from here) */
void wince_reset(void)
{
	pthread_mutex_lock(&lock);
	memset(calls, 0, sizeof calls);
	missed_icon = 0;
	volume = 3;
	line_hwnd = phone_hwnd = 0;
	pthread_mutex_unlock(&lock);
	cedb_reset();
	clear_messages();
}
