/* Stand-in for the registry (coredll Reg* calls), kept in device/registry.txt in the REGEDIT4 form:
   [HKEY_CURRENT_USER\Key\Sub] then "Name"="string", "Name"=dword:0000002a or "Name"=hex:41,00. */
#include "wince.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <pthread.h>

#define REG_SZ 1
#define REG_BINARY 3
#define REG_DWORD 4
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_MORE_DATA 234

typedef struct Value { char *name; uint32_t type; uint8_t *data; uint32_t size; struct Value *next; } Value;
typedef struct Key { char *path; Value *values; struct Key *next; } Key;
static Key *keys;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static const char *root_name(uintptr_t root)
{
	switch (root) {
	case 0x80000000u: return "HKEY_CLASSES_ROOT";
	case 0x80000001u: return "HKEY_CURRENT_USER";
	case 0x80000002u: return "HKEY_LOCAL_MACHINE";
	}
	return "HKEY_USERS";
}

static Key *find_key(const char *path, int create)
{
	for (Key *k = keys; k; k = k->next)
		if (!strcasecmp(k->path, path))
			return k;
	if (!create)
		return NULL;
	Key *k = calloc(1, sizeof(Key));
	k->path = strdup(path);
	Key **end = &keys;
	while (*end)
		end = &(*end)->next;
	*end = k;
	return k;
}

static Value *find_value(Key *k, const char *name, int create)
{
	for (Value *v = k->values; v; v = v->next)
		if (!strcasecmp(v->name, name))
			return v;
	if (!create)
		return NULL;
	Value *v = calloc(1, sizeof(Value));
	v->name = strdup(name);
	Value **end = &k->values;
	while (*end)
		end = &(*end)->next;
	*end = v;
	return v;
}

static void set_data(Value *v, uint32_t type, const void *data, uint32_t size)
{
	free(v->data);
	v->type = type;
	v->size = size;
	v->data = malloc(size ? size : 1);
	memcpy(v->data, data, size);
}

/* a quoted string at p, unescaped into out; returns the position after the closing quote */
static char *unquote(char *p, char *out)
{
	p++;
	while (*p && *p != '"') {
		if (*p == '\\' && p[1])
			p++;
		*out++ = *p++;
	}
	*out = 0;
	return *p ? p + 1 : p;
}

/* read afresh each time: the file may have been edited, or the device folder changed */
static void load(void)
{
	while (keys) {
		Key *k = keys;
		keys = k->next;
		while (k->values) {
			Value *v = k->values;
			k->values = v->next;
			free(v->name);
			free(v->data);
			free(v);
		}
		free(k->path);
		free(k);
	}
	FILE *f = fopen(device_file("registry.txt"), "r");
	if (!f)
		return;
	char line[4096], name[1024], text[4096];
	Key *key = NULL;
	while (fgets(line, sizeof line, f)) {
		line[strcspn(line, "\r\n")] = 0;
		if (line[0] == '[') {
			char *end = strchr(line, ']');
			if (end)
				*end = 0;
			key = find_key(line + 1, 1);
		} else if (line[0] == '"' && key) {
			char *p = unquote(line, name);
			if (*p++ != '=')
				continue;
			Value *v = find_value(key, name, 1);
			if (*p == '"') {
				unquote(p, text);
				WCHAR w[4096];
				int n = 0;
				/* stored as UTF-16, as on the device */
				for (unsigned char *c = (unsigned char *)text; *c && n < 4095; ) {
					uint32_t cp = *c++;
					if (cp >= 0xC0) {
						int extra = cp >= 0xF0 ? 3 : cp >= 0xE0 ? 2 : 1;
						cp &= 0x3F >> extra;
						while (extra-- && *c)
							cp = cp << 6 | (*c++ & 0x3F);
					}
					w[n++] = cp;
				}
				w[n++] = 0;
				set_data(v, REG_SZ, w, n * 2);
			} else if (!strncmp(p, "dword:", 6)) {
				uint32_t d = strtoul(p + 6, NULL, 16);
				set_data(v, REG_DWORD, &d, 4);
			} else if (!strncmp(p, "hex:", 4)) {
				uint8_t bytes[4096];
				uint32_t n = 0;
				for (char *t = strtok(p + 4, ","); t && n < sizeof bytes; t = strtok(NULL, ","))
					bytes[n++] = strtoul(t, NULL, 16);
				set_data(v, REG_BINARY, bytes, n);
			}
		}
	}
	fclose(f);
}

static void save(void)
{
	FILE *f = fopen(device_file("registry.txt"), "w");
	if (!f)
		return;
	fprintf(f, "REGEDIT4\n");
	for (Key *k = keys; k; k = k->next) {
		fprintf(f, "\n[%s]\n", k->path);
		for (Value *v = k->values; v; v = v->next) {
			fprintf(f, "\"%s\"=", v->name);
			if (v->type == REG_SZ) {
				char *s = utf16_to_utf8((WCHAR *)v->data, -1);
				fputc('"', f);
				for (char *c = s; *c; c++) {
					if (*c == '"' || *c == '\\')
						fputc('\\', f);
					fputc(*c, f);
				}
				fputs("\"\n", f);
				free(s);
			} else if (v->type == REG_DWORD) {
				fprintf(f, "dword:%08x\n", *(uint32_t *)v->data);
			} else {
				fputs("hex:", f);
				for (uint32_t i = 0; i < v->size; i++)
					fprintf(f, i ? ",%02x" : "%02x", v->data[i]);
				fputc('\n', f);
			}
		}
	}
	fclose(f);
}

/* an open key's handle is a heap string of its full path */
static char *key_path(uintptr_t parent, const WCHAR *sub)
{
	char *s = utf16_to_utf8(sub, -1), *p = s;
	while (*p == '\\')
		p++;
	size_t len = strlen(p);
	while (len && p[len - 1] == '\\')
		p[--len] = 0;
	const char *base = parent >= 0x80000000u && parent <= 0x80000003u ? root_name(parent) : (const char *)parent;
	char *path = malloc(strlen(base) + len + 2);
	sprintf(path, len ? "%s\\%s" : "%s", base, p);
	free(s);
	return path;
}

int32_t RegOpenKeyEx(uintptr_t root, const WCHAR *sub, uint32_t options, uint32_t sam, uintptr_t *result)
{
	char *path = key_path(root, sub);
	pthread_mutex_lock(&lock);
	load();
	Key *k = find_key(path, 0);
	pthread_mutex_unlock(&lock);
	if (!k) {
		free(path);
		*result = 0;
		return ERROR_FILE_NOT_FOUND;
	}
	*result = (uintptr_t)path;
	return 0;
}

int32_t RegCreateKeyEx(uintptr_t root, const WCHAR *sub, uint32_t reserved, const WCHAR *cls, uint32_t options,
	uint32_t sam, void *security, uintptr_t *result, uint32_t *disposition)
{
	char *path = key_path(root, sub);
	pthread_mutex_lock(&lock);
	load();
	int existed = find_key(path, 0) != NULL;
	find_key(path, 1);
	if (!existed)
		save();
	pthread_mutex_unlock(&lock);
	if (disposition)
		*disposition = existed ? 2 : 1;
	*result = (uintptr_t)path;
	return 0;
}

int32_t RegCloseKey(uintptr_t key)
{
	if (key && (key < 0x80000000u || key > 0x80000003u))
		free((char *)key);
	return 0;
}

int32_t RegQueryValueEx(uintptr_t key, const WCHAR *wname, uint32_t *reserved, uint32_t *type, uint8_t *data, uint32_t *size)
{
	char *name = utf16_to_utf8(wname, -1);
	pthread_mutex_lock(&lock);
	load();
	Key *k = find_key((const char *)key, 0);
	Value *v = k ? find_value(k, name, 0) : NULL;
	int32_t rc = 0;
	if (!v)
		rc = ERROR_FILE_NOT_FOUND;
	else {
		if (type)
			*type = v->type;
		if (data && size && *size < v->size)
			rc = ERROR_MORE_DATA;
		else if (data)
			memcpy(data, v->data, v->size);
		if (size)
			*size = v->size;
	}
	pthread_mutex_unlock(&lock);
	free(name);
	return rc;
}

int32_t RegSetValueEx(uintptr_t key, const WCHAR *wname, uint32_t reserved, uint32_t type, const uint8_t *data, uint32_t size)
{
	char *name = utf16_to_utf8(wname, -1);
	pthread_mutex_lock(&lock);
	load();
	Value *v = find_value(find_key((const char *)key, 1), name, 1);
	set_data(v, type, data, size);
	save();
	pthread_mutex_unlock(&lock);
	free(name);
	return 0;
}

int32_t RegDeleteKey(uintptr_t root, const WCHAR *sub)
{
	char *path = key_path(root, sub);
	pthread_mutex_lock(&lock);
	load();
	size_t len = strlen(path);
	for (Key **k = &keys; *k; ) {
		if (!strncasecmp((*k)->path, path, len) && ((*k)->path[len] == 0 || (*k)->path[len] == '\\')) {
			Key *gone = *k;
			*k = gone->next;
			free(gone->path);
			free(gone);
		} else
			k = &(*k)->next;
	}
	save();
	pthread_mutex_unlock(&lock);
	free(path);
	return 0;
}
