/* Stand-in for the CEDB databases (coredll Ce* calls). A database is a text file in the device folder,
   device/<name>.txt: tab-separated, the first line names each column's property id in hex after "oid",
   then one record a line, its oid first; an empty cell is a property the record does not have. Records
   are read and sought in the order of the sort property given at open; changes, by CeWriteRecordProps or
   by editing the file, are notified to the windows that asked (WM_DBNOTIFICATION). */
#define _GNU_SOURCE
#include "wince.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <pthread.h>
#include <sys/stat.h>
#include <unistd.h>
#include <errno.h>

#define MAXCOLS 64
#define WM_DBNOTIFICATION 0x3FD
#define DB_CEOID_CHANGED (0x400 + 6)
#define PROPNOTFOUND 0x100
#define PROPDELETE 0x200
#define T_I2 0x02
#define T_UI2 0x12
#define T_I4 0x03
#define T_UI4 0x13
#define T_BOOL 0x0B
#define T_R8 0x05
#define T_FILETIME 0x40
#define T_LPWSTR 0x1F
#define T_BLOB 0x41

typedef struct { uint32_t oid; char *cell[MAXCOLS]; } Record;
typedef struct {
	char name[64];
	char path[4096];
	uint32_t oid;
	uint32_t cols[MAXCOLS];
	int ncols;
	Record *recs;
	int nrecs, cap;
	uint32_t next_oid;
	time_t mtime;
	int version;
} Db;
typedef struct { Db *db; uint32_t sort; int autoinc; int pos; uint32_t notify_hwnd; int notify_param; int *order; int order_version; } Open;

static Db *dbs[16];
static int ndbs;
static Open *opens[256];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_t watcher;

static const char *db_file(Db *db)
{
	char name[80];
	snprintf(name, sizeof name, "%s.txt", db->name);
	return device_file(name);
}

static int col_of(Db *db, uint32_t propid, int create)
{
	for (int i = 0; i < db->ncols; i++)
		if ((db->cols[i] & 0xFFFF0000u) == (propid & 0xFFFF0000u))
			return i;
	if (!create || db->ncols >= MAXCOLS)
		return -1;
	db->cols[db->ncols] = propid;
	return db->ncols++;
}

static void free_records(Db *db)
{
	for (int i = 0; i < db->nrecs; i++)
		for (int c = 0; c < MAXCOLS; c++)
			free(db->recs[i].cell[c]);
	db->nrecs = 0;
}

static Record *add_record(Db *db, uint32_t oid)
{
	if (db->nrecs == db->cap) {
		db->cap = db->cap ? db->cap * 2 : 32;
		db->recs = realloc(db->recs, db->cap * sizeof(Record));
	}
	Record *r = &db->recs[db->nrecs++];
	memset(r, 0, sizeof *r);
	r->oid = oid;
	if (oid >= db->next_oid)
		db->next_oid = oid + 1;
	return r;
}

static void load(Db *db)
{
	snprintf(db->path, sizeof db->path, "%s", db_file(db));
	free_records(db);
	db->ncols = 0;
	db->version++;
	FILE *f = fopen(db_file(db), "r");
	struct stat st;
	db->mtime = stat(db_file(db), &st) == 0 ? st.st_mtime : 0;
	if (!f)
		return;
	char *line = NULL;
	size_t n = 0;
	int header = 1;
	while (getline(&line, &n, f) > 0) {
		line[strcspn(line, "\r\n")] = 0;
		if (line[0] == '#' || !line[0])
			continue;
		char *save = line, *tok;
		int c = -1;
		Record *r = NULL;
		while ((tok = strsep(&save, "\t"))) {
			if (header) {
				if (c >= 0)
					db->cols[db->ncols++] = strtoul(tok, NULL, 16);
			} else if (c < 0)
				r = add_record(db, strtoul(tok, NULL, 10));
			else if (*tok && c < db->ncols)
				r->cell[c] = strdup(tok);
			c++;
		}
		header = 0;
	}
	free(line);
	fclose(f);
}

static void save(Db *db)
{
	FILE *f = fopen(db_file(db), "w");
	if (!f)
		return;
	fprintf(f, "oid");
	for (int c = 0; c < db->ncols; c++)
		fprintf(f, "\t%08X", db->cols[c]);
	fputc('\n', f);
	for (int i = 0; i < db->nrecs; i++) {
		fprintf(f, "%u", db->recs[i].oid);
		for (int c = 0; c < db->ncols; c++)
			fprintf(f, "\t%s", db->recs[i].cell[c] ? db->recs[i].cell[c] : "");
		fputc('\n', f);
	}
	fclose(f);
	struct stat st;
	db->mtime = stat(db_file(db), &st) == 0 ? st.st_mtime : 0;
	db->version++;
}

/* every window that asked to hear of this database's changes */
static void notify(Db *db, uint32_t oid)
{
	for (int i = 0; i < 256; i++) {
		Open *o = opens[i];
		if (!o || o->db != db || !o->notify_hwnd)
			continue;
		/* CENOTIFICATION as the program reads it: dwSize, dwParam, uType, CEGUID, then oid and oidParent as pointers */
		uint8_t *n = arena_alloc(48);
		*(int32_t *)n = 48;
		*(int32_t *)(n + 4) = o->notify_param;
		*(uint32_t *)(n + 8) = DB_CEOID_CHANGED;
		*(intptr_t *)(n + 32) = oid;
		*(intptr_t *)(n + 40) = db->oid;
		post_message(o->notify_hwnd, WM_DBNOTIFICATION, 0, (intptr_t)n, 0);
	}
}

static void *watch(void *arg)
{
	for (;;) {
		sleep(1);
		pthread_mutex_lock(&lock);
		for (int i = 0; i < ndbs; i++) {
			struct stat st;
			if (stat(db_file(dbs[i]), &st) == 0 && st.st_mtime != dbs[i]->mtime) {
				load(dbs[i]);
				notify(dbs[i], 0);
			}
		}
		pthread_mutex_unlock(&lock);
	}
	return NULL;
}

/* the records in the handle's sort order */
static int *order(Open *o)
{
	Db *db = o->db;
	if (o->order && o->order_version == db->version)
		return o->order;
	free(o->order);
	o->order = malloc((db->nrecs + 1) * sizeof(int));
	for (int i = 0; i < db->nrecs; i++)
		o->order[i] = i;
	int c = o->sort ? col_of(db, o->sort, 0) : -1;
	if (c >= 0)
		for (int i = 1; i < db->nrecs; i++)	/* stable insertion sort, case-insensitive */
			for (int j = i; j > 0; j--) {
				const char *a = db->recs[o->order[j - 1]].cell[c], *b = db->recs[o->order[j]].cell[c];
				if (strcasecmp(a ? a : "", b ? b : "") <= 0)
					break;
				int t = o->order[j];
				o->order[j] = o->order[j - 1];
				o->order[j - 1] = t;
			}
	o->order_version = db->version;
	return o->order;
}

static Open *get_open(HANDLE h)
{
	uintptr_t i = (uintptr_t)h - 0x6000;
	if (i >= 256 || (uintptr_t)h < 0x6000)
		return NULL;
	return opens[i];
}

HANDLE CeOpenDatabaseEx(void *guid, uint32_t *oid, const char *name, uintptr_t sort, uint32_t flags, const uint8_t *request)
{
	pthread_mutex_lock(&lock);
	Db *db = NULL;
	for (int i = 0; i < ndbs; i++)
		if (!strcasecmp(dbs[i]->name, name))
			db = dbs[i];
	struct stat st;
	if (db && (strcmp(db->path, db_file(db)) || stat(db->path, &st) != 0 || st.st_mtime != db->mtime))
		load(db);	/* another device folder, or the file was edited */
	if (!db) {
		db = calloc(1, sizeof(Db));
		snprintf(db->name, sizeof db->name, "%s", name);
		db->oid = 0x00200000 + ndbs;
		db->next_oid = 0x00010001;
		load(db);
		if (!db->mtime && !db->nrecs) {
			free(db);
			pthread_mutex_unlock(&lock);
			errno = ENOENT;
			return (HANDLE)(intptr_t)-1;
		}
		dbs[ndbs++] = db;
		if (!watcher)
			pthread_create(&watcher, NULL, watch, NULL);
	}
	int slot;
	for (slot = 0; slot < 256 && opens[slot]; slot++)
		;
	if (slot == 256) {
		pthread_mutex_unlock(&lock);
		return (HANDLE)(intptr_t)-1;
	}
	Open *o = calloc(1, sizeof(Open));
	o->db = db;
	o->sort = (uint32_t)sort;
	o->autoinc = flags & 1;
	if (request) {		/* CENOTIFYREQUEST as the program lays it out: dwSize, hwnd, dwFlags, hHeap, dwParam */
		o->notify_hwnd = (uint32_t)*(const intptr_t *)(request + 8);
		o->notify_param = *(const int32_t *)(request + 32);
	}
	opens[slot] = o;
	if (oid)
		*oid = db->oid;
	pthread_mutex_unlock(&lock);
	return (HANDLE)(uintptr_t)(0x6000 + slot);
}

BOOL CloseHandle(HANDLE h)
{
	pthread_mutex_lock(&lock);
	Open *o = get_open(h);
	if (o) {
		opens[(uintptr_t)h - 0x6000] = NULL;
		free(o->order);
		free(o);
	}
	pthread_mutex_unlock(&lock);
	return 1;
}

static int compare_value(Db *db, Record *r, const uint8_t *propval)
{
	uint32_t propid = *(const uint32_t *)propval;
	int c = col_of(db, propid, 0);
	const char *cell = c >= 0 ? r->cell[c] : NULL;
	if ((propid & 0xFFFF) == T_LPWSTR) {
		char *s = utf16_to_utf8((const WCHAR *)(uintptr_t)*(const uint32_t *)(propval + 8), -1);
		int cmp = strcasecmp(cell ? cell : "", s);
		free(s);
		return cmp;
	}
	long long a = cell ? atoll(cell) : 0, b = *(const int32_t *)(propval + 8);
	return a < b ? -1 : a > b;
}

HANDLE CeSeekDatabase(HANDLE h, uint32_t type, uintptr_t value, int32_t *index)
{
	pthread_mutex_lock(&lock);
	Open *o = get_open(h);
	if (!o) {
		pthread_mutex_unlock(&lock);
		return NULL;
	}
	Db *db = o->db;
	int *ord = order(o), pos = -1, n = db->nrecs;
	int32_t v = (int32_t)value;
	switch (type) {
	case 0x01:	/* CEOID */
		for (int i = 0; i < n; i++)
			if (db->recs[ord[i]].oid == (uint32_t)v)
				pos = i;
		break;
	case 0x02: pos = v; break;		/* beginning */
	case 0x04: pos = n - 1 + v; break;	/* end */
	case 0x08: pos = o->pos + v; break;	/* current */
	default: {	/* by value: CEPROPVAL in low memory */
		const uint8_t *pv = (const uint8_t *)(uintptr_t)(uint32_t)v;
		int start = type == 0x80 ? o->pos + 1 : 0;
		for (int i = start; i < n && pos < 0; i++) {
			int cmp = compare_value(db, &db->recs[ord[i]], pv);
			if ((type == 0x20 || type == 0x80) && cmp == 0) pos = i;
			if (type == 0x40 && cmp > 0) pos = i;
			if (type == 0x10 && cmp < 0) pos = i;
		}
	}
	}
	HANDLE oid = NULL;
	if (pos >= 0 && pos < n) {
		o->pos = pos;
		oid = (HANDLE)(uintptr_t)db->recs[ord[pos]].oid;
		if (index)
			*index = pos;
	}
	pthread_mutex_unlock(&lock);
	return oid;
}

static size_t value_size(uint32_t propid, const char *cell)
{
	if (!cell)
		return 0;
	if ((propid & 0xFFFF) == T_LPWSTR)
		return (strlen(cell) + 1) * 2;
	if ((propid & 0xFFFF) == T_BLOB)
		return strlen(cell) / 2;
	return 0;
}

/* one CEPROPVAL: propid, wLenData, wFlags, then the value's two words */
static uint8_t *write_value(uint8_t *pv, uint32_t propid, const char *cell, uint8_t *extra)
{
	*(uint32_t *)pv = propid;
	if (!cell) {
		*(uint16_t *)(pv + 6) = PROPNOTFOUND;
		return extra;
	}
	int32_t *val = (int32_t *)(pv + 8);
	switch (propid & 0xFFFF) {
	case T_LPWSTR: {
		WCHAR *w = (WCHAR *)extra;
		int n = 0;
		for (const unsigned char *c = (const unsigned char *)cell; *c; ) {
			uint32_t cp = *c++;
			if (cp >= 0xC0) {
				int more = cp >= 0xF0 ? 3 : cp >= 0xE0 ? 2 : 1;
				cp &= 0x3F >> more;
				while (more-- && *c)
					cp = cp << 6 | (*c++ & 0x3F);
			}
			w[n++] = cp;
		}
		w[n++] = 0;
		val[0] = (int32_t)(uintptr_t)w;
		return extra + n * 2;
	}
	case T_BLOB: {
		int n = strlen(cell) / 2;
		for (int i = 0; i < n; i++)
			sscanf(cell + 2 * i, "%2hhx", &extra[i]);
		val[0] = n;
		val[1] = (int32_t)(uintptr_t)extra;
		return extra + n;
	}
	case T_FILETIME:
	case T_R8: {
		long long ll = (propid & 0xFFFF) == T_R8 ? 0 : atoll(cell);
		if ((propid & 0xFFFF) == T_R8) {
			double d = atof(cell);
			memcpy(&ll, &d, 8);
		}
		memcpy(val, &ll, 8);
		return extra;
	}
	default:
		val[0] = (int32_t)strtoll(cell, NULL, 10);
		return extra;
	}
}

HANDLE CeReadRecordPropsEx(HANDLE h, uint32_t flags, uint32_t *count, const uint32_t *ids, uint8_t **buffer, uint32_t *size, HANDLE heap)
{
	pthread_mutex_lock(&lock);
	Open *o = get_open(h);
	if (!o || o->pos < 0 || o->pos >= o->db->nrecs) {
		pthread_mutex_unlock(&lock);
		errno = ENOENT;
		return NULL;
	}
	Db *db = o->db;
	Record *r = &db->recs[order(o)[o->pos]];
	int n = ids && *count ? (int)*count : db->ncols;
	size_t need = n * 16;
	for (int i = 0; i < n; i++) {
		uint32_t id = ids && *count ? ids[i] : db->cols[i];
		int c = col_of(db, id, 0);
		need += (value_size(id, c >= 0 ? r->cell[c] : NULL) + 3) & ~3u;
	}
	if (!*buffer || *size < need) {
		if (!(flags & 1)) {
			pthread_mutex_unlock(&lock);
			errno = ENOMEM;
			return NULL;
		}
		arena_free(*buffer);
		*buffer = arena_alloc(need);
	}
	memset(*buffer, 0, need);
	uint8_t *extra = *buffer + n * 16;
	for (int i = 0; i < n; i++) {
		uint32_t id = ids && *count ? ids[i] : db->cols[i];
		int c = col_of(db, id, 0);
		extra = write_value(*buffer + i * 16, c >= 0 ? db->cols[c] : id, c >= 0 ? r->cell[c] : NULL, extra);
		extra = (uint8_t *)(((uintptr_t)extra + 3) & ~(uintptr_t)3);
	}
	*size = need;
	*count = n;
	HANDLE oid = (HANDLE)(uintptr_t)r->oid;
	if (o->autoinc)
		o->pos++;
	pthread_mutex_unlock(&lock);
	return oid;
}

HANDLE CeWriteRecordProps(HANDLE h, uint32_t oid, uint32_t n, const uint8_t *vals)
{
	pthread_mutex_lock(&lock);
	Open *o = get_open(h);
	if (!o) {
		pthread_mutex_unlock(&lock);
		return NULL;
	}
	Db *db = o->db;
	Record *r = NULL;
	for (int i = 0; i < db->nrecs; i++)
		if (db->recs[i].oid == oid)
			r = &db->recs[i];
	if (!r && oid) {
		pthread_mutex_unlock(&lock);
		errno = ENOENT;
		return NULL;
	}
	if (!r)
		r = add_record(db, db->next_oid);
	for (uint32_t i = 0; i < n; i++) {
		const uint8_t *pv = vals + i * 16;
		uint32_t id = *(const uint32_t *)pv;
		int c = col_of(db, id, 1);
		if (c < 0)
			continue;
		free(r->cell[c]);
		r->cell[c] = NULL;
		if (*(const uint16_t *)(pv + 6) & PROPDELETE)
			continue;
		const int32_t *val = (const int32_t *)(pv + 8);
		char buf[64];
		switch (id & 0xFFFF) {
		case T_LPWSTR: {
			char *s = utf16_to_utf8((const WCHAR *)(uintptr_t)(uint32_t)val[0], -1);
			for (char *p = s; *p; p++)
				if (*p == '\t' || *p == '\n' || *p == '\r')
					*p = ' ';
			r->cell[c] = s;
			break;
		}
		case T_BLOB: {
			const uint8_t *b = (const uint8_t *)(uintptr_t)(uint32_t)val[1];
			r->cell[c] = malloc(val[0] * 2 + 1);
			for (int k = 0; k < val[0]; k++)
				sprintf(r->cell[c] + 2 * k, "%02x", b[k]);
			r->cell[c][val[0] * 2] = 0;
			break;
		}
		case T_FILETIME: {
			long long ll;
			memcpy(&ll, val, 8);
			snprintf(buf, sizeof buf, "%lld", ll);
			r->cell[c] = strdup(buf);
			break;
		}
		case T_R8: {
			double d;
			memcpy(&d, val, 8);
			snprintf(buf, sizeof buf, "%.17g", d);
			r->cell[c] = strdup(buf);
			break;
		}
		default:
			snprintf(buf, sizeof buf, "%d", val[0]);
			r->cell[c] = strdup(buf);
		}
	}
	uint32_t written = r->oid;
	save(db);
	notify(db, written);
	pthread_mutex_unlock(&lock);
	return (HANDLE)(uintptr_t)written;
}

BOOL CeOidGetInfo(uint32_t oid, uint8_t *info)
{
	pthread_mutex_lock(&lock);
	Db *db = NULL;
	for (int i = 0; i < ndbs; i++)
		if (dbs[i]->oid == oid)
			db = dbs[i];
	if (db) {	/* CEOIDINFO: wObjType, then CEDBASEINFO */
		memset(info, 0, 156);
		*(uint16_t *)info = 2;
		for (int i = 0; db->name[i] && i < 31; i++)
			*(uint16_t *)(info + 8 + 2 * i) = (unsigned char)db->name[i];
		*(uint16_t *)(info + 76) = db->nrecs;
		*(uint16_t *)(info + 78) = 1;
	}
	pthread_mutex_unlock(&lock);
	return db != NULL;
}

BOOL CeFreeNotification(void *request, void *notification)
{
	arena_free(notification);
	return 1;
}

/* no database open, as in a process that has just started (the device's reset) */
void cedb_reset(void)
{
	pthread_mutex_lock(&lock);
	for (int i = 0; i < 256; i++) {
		if (opens[i]) {
			free(opens[i]->order);
			free(opens[i]);
			opens[i] = NULL;
		}
	}
	pthread_mutex_unlock(&lock);
}
