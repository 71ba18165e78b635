/* Stand-in: LocalAlloc/LocalFree from a low arena, handles, strings and the device log. */
#define _GNU_SOURCE
#include "wince.h"
#include <sys/mman.h>
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <stdarg.h>
#include <pthread.h>

#ifndef MAP_FIXED_NOREPLACE
#define MAP_FIXED_NOREPLACE 0x100000
#endif
#ifndef MAP_32BIT
#define MAP_32BIT 0
#endif

#define ARENA_SIZE (64u << 20)
typedef struct Block { size_t size; int free; struct Block *next; } Block;
static Block *arena;
static pthread_mutex_t arena_lock = PTHREAD_MUTEX_INITIALIZER;

static void arena_init(void)
{
	for (uintptr_t hint = 0x10000000; hint < 0x70000000 && !arena; hint += 0x08000000) {
		void *p = mmap((void *)hint, ARENA_SIZE, PROT_READ | PROT_WRITE,
			MAP_PRIVATE | MAP_ANONYMOUS | MAP_FIXED_NOREPLACE | MAP_32BIT, -1, 0);
		if (p == MAP_FAILED)
			continue;
		if ((uintptr_t)p + ARENA_SIZE > 0x80000000u) {
			munmap(p, ARENA_SIZE);
			continue;
		}
		arena = p;
		arena->size = ARENA_SIZE - sizeof(Block);
		arena->free = 1;
		arena->next = NULL;
	}
	if (!arena) {
		fprintf(stderr, "wince: no low memory for the arena\n");
		abort();
	}
}

void *arena_alloc(size_t size)
{
	size = (size + 15) & ~(size_t)15;
	pthread_mutex_lock(&arena_lock);
	if (!arena)
		arena_init();
	for (Block *b = arena; b; b = b->next) {
		if (!b->free || b->size < size)
			continue;
		if (b->size >= size + sizeof(Block) + 16) {
			Block *rest = (Block *)((char *)(b + 1) + size);
			rest->size = b->size - size - sizeof(Block);
			rest->free = 1;
			rest->next = b->next;
			b->next = rest;
			b->size = size;
		}
		b->free = 0;
		pthread_mutex_unlock(&arena_lock);
		memset(b + 1, 0, size);
		return b + 1;
	}
	pthread_mutex_unlock(&arena_lock);
	return NULL;
}

void arena_free(void *p)
{
	if (!p)
		return;
	pthread_mutex_lock(&arena_lock);
	Block *b = (Block *)p - 1;
	b->free = 1;
	for (b = arena; b; b = b->next)
		while (b->free && b->next && b->next->free) {
			b->size += sizeof(Block) + b->next->size;
			b->next = b->next->next;
		}
	pthread_mutex_unlock(&arena_lock);
}

void *LocalAlloc(uint32_t flags, uint32_t size) { (void)flags; return arena_alloc(size ? size : 1); }
void *LocalFree(void *p) { arena_free(p); return NULL; }

/* handles: small numbers the program may keep in an int */
typedef struct { int kind; void *obj; } Slot;
static Slot *slots;
static int nslots;
static pthread_mutex_t slot_lock = PTHREAD_MUTEX_INITIALIZER;
#define HANDLE_BASE 0x1000

void *obj_new(int kind, size_t size, HANDLE *handle)
{
	void *obj = calloc(1, size);
	pthread_mutex_lock(&slot_lock);
	int i;
	for (i = 1; i < nslots && slots[i].kind != K_FREE; i++)
		;
	if (i >= nslots) {
		int n = nslots ? nslots * 2 : 256;
		slots = realloc(slots, n * sizeof(Slot));
		memset(slots + nslots, 0, (n - nslots) * sizeof(Slot));
		if (!nslots)
			i = 1;
		nslots = n;
	}
	slots[i].kind = kind;
	slots[i].obj = obj;
	pthread_mutex_unlock(&slot_lock);
	*handle = (HANDLE)(uintptr_t)(HANDLE_BASE + i * 4);
	return obj;
}

void *obj_get(HANDLE h, int kind)
{
	uintptr_t v = (uintptr_t)h;
	if (v < HANDLE_BASE || (v - HANDLE_BASE) % 4)
		return NULL;
	int i = (v - HANDLE_BASE) / 4;
	if (i <= 0 || i >= nslots || slots[i].kind != kind)
		return NULL;
	return slots[i].obj;
}

int obj_kind(HANDLE h)
{
	uintptr_t v = (uintptr_t)h;
	if (v < HANDLE_BASE || (v - HANDLE_BASE) % 4)
		return K_FREE;
	int i = (v - HANDLE_BASE) / 4;
	return i > 0 && i < nslots ? slots[i].kind : K_FREE;
}

void obj_delete(HANDLE h)
{
	int i = ((uintptr_t)h - HANDLE_BASE) / 4;
	pthread_mutex_lock(&slot_lock);
	if (i > 0 && i < nslots) {
		free(slots[i].obj);
		slots[i].kind = K_FREE;
		slots[i].obj = NULL;
	}
	pthread_mutex_unlock(&slot_lock);
}

int utf16_len(const WCHAR *s)
{
	int n = 0;
	while (s && s[n])
		n++;
	return n;
}

char *utf16_to_utf8(const WCHAR *s, int count)
{
	if (count < 0)
		count = utf16_len(s);
	char *out = malloc(count * 3 + 1), *o = out;
	for (int i = 0; i < count; i++) {
		uint32_t c = s[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < count) {
			c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
		}
		if (c < 0x80) *o++ = c;
		else if (c < 0x800) { *o++ = 0xC0 | c >> 6; *o++ = 0x80 | (c & 0x3F); }
		else if (c < 0x10000) { *o++ = 0xE0 | c >> 12; *o++ = 0x80 | ((c >> 6) & 0x3F); *o++ = 0x80 | (c & 0x3F); }
		else { *o++ = 0xF0 | c >> 18; *o++ = 0x80 | ((c >> 12) & 0x3F); *o++ = 0x80 | ((c >> 6) & 0x3F); *o++ = 0x80 | (c & 0x3F); }
	}
	*o = 0;
	return out;
}

char *device_path(const char *path)
{
	char *p = strdup(path ? path : "");
	for (char *c = p; *c; c++)
		if (*c == '\\')
			*c = '/';
	return p;
}

void wlog(const char *fmt, ...)
{
	static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
	const char *name = getenv("WINCE_LOG");
	pthread_mutex_lock(&lock);
	FILE *f = name && *name ? fopen(name, "a") : stderr;
	if (f) {
		va_list ap;
		va_start(ap, fmt);
		vfprintf(f, fmt, ap);
		va_end(ap);
		fputc('\n', f);
		if (f != stderr)
			fclose(f);
		else
			fflush(f);
	}
	pthread_mutex_unlock(&lock);
}

#include <dlfcn.h>
#include <limits.h>
#include <libgen.h>

const char *device_file(const char *name)
{
	static __thread char path[PATH_MAX];
	const char *dir = getenv("WINCE_DEVICE");
	char self[PATH_MAX] = ".";
	if (!dir || !*dir) {
		Dl_info info;
		if (dladdr((void *)device_file, &info) && info.dli_fname)
			strncpy(self, info.dli_fname, sizeof self - 1);
		strncat(dirname(self), "/device", sizeof self - strlen(self) - 1);
		dir = self;
	}
	snprintf(path, sizeof path, "%s/%s", dir, name);
	return path;
}
