/* Stand-in for the Windows Mobile device: coredll, cellcore, phone, ImageLoader and the other native
   libraries the program calls, in one library (libwince.so; MellaTo.exe.config maps each name to it). */
#ifndef WINCE_H
#define WINCE_H
#include <stdint.h>
#include <stddef.h>
#include <cairo.h>

typedef uint16_t WCHAR;
typedef int32_t BOOL;
typedef void *HANDLE;

/* low memory: everything handed to the program lies below 0x80000000 */
void *arena_alloc(size_t size);
void arena_free(void *p);

/* handles */
enum { K_FREE, K_DC, K_BITMAP, K_BRUSH, K_PEN, K_FONT, K_MODULE };
void *obj_new(int kind, size_t size, HANDLE *handle);
void *obj_get(HANDLE h, int kind);
void obj_delete(HANDLE h);

/* bitmaps */
typedef struct {
	int w, h, mono;
	cairo_surface_t *s;
} Bitmap;
HANDLE bitmap_new(int w, int h, int mono);
HANDLE bitmap_from_surface(cairo_surface_t *s);

/* strings */
char *utf16_to_utf8(const WCHAR *s, int count);
int utf16_len(const WCHAR *s);
char *device_path(const char *path);  /* backslashes to slashes */

/* the stand-in's log of what the device was asked to do */
void wlog(const char *fmt, ...);

/* the device folder beside the program (bin/device), holding the registry, databases and call log */
const char *device_file(const char *name);

/* window messages: posted by the device, fetched by Microsoft.WindowsCE.Forms' MessageWindow */
void post_message(uint32_t hwnd, int msg, intptr_t wparam, intptr_t lparam, int free_lparam);
void clear_messages(void);
void cedb_reset(void);
#endif
