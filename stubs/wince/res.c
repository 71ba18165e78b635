/* Stand-in for LoadLibrary/FreeLibrary/LoadString on resource DLLs (real PE files, read here), and
   ImageLoader's LoadBitmapFromResource ("PNG" resources), LoadBitmapFromFilename and SHLoadDIBitmap. */
#include "wince.h"
#include <gdk-pixbuf/gdk-pixbuf.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/sysinfo.h>

typedef struct {
	uint8_t *data;
	long size;
	uint32_t rsrc_rva, rsrc_off;
	int refs;
} Module;

static uint16_t rd16(const uint8_t *p) { return p[0] | p[1] << 8; }
static uint32_t rd32(const uint8_t *p) { return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24; }

HANDLE LoadLibrary(const char *name)
{
	char *path = device_path(name);
	FILE *f = fopen(path, "rb");
	free(path);
	if (!f)
		return NULL;
	fseek(f, 0, SEEK_END);
	long size = ftell(f);
	fseek(f, 0, SEEK_SET);
	uint8_t *data = malloc(size > 0 ? size : 1);
	if (fread(data, 1, size, f) != (size_t)size || size < 0x40 || rd16(data) != 0x5A4D) {
		fclose(f);
		free(data);
		return NULL;
	}
	fclose(f);
	uint32_t pe = rd32(data + 0x3C);
	if (pe + 24 > (uint32_t)size || rd32(data + pe) != 0x4550) {
		free(data);
		return NULL;
	}
	uint16_t nsec = rd16(data + pe + 6), optsize = rd16(data + pe + 20);
	const uint8_t *opt = data + pe + 24;
	uint32_t dirs = rd16(opt) == 0x20B ? 112 : 96;	/* PE32+ or PE32 */
	uint32_t rva = rd32(opt + dirs + 2 * 8);
	const uint8_t *sec = opt + optsize;
	HANDLE h;
	Module *m = obj_new(K_MODULE, sizeof(Module), &h);
	m->data = data;
	m->size = size;
	m->refs = 1;
	for (int i = 0; i < nsec; i++, sec += 40) {
		uint32_t va = rd32(sec + 12), vsize = rd32(sec + 8), raw = rd32(sec + 20);
		if (rva >= va && rva < va + (vsize ? vsize : rd32(sec + 16))) {
			m->rsrc_rva = va;
			m->rsrc_off = raw;
			m->rsrc_off += rva - va;
			m->rsrc_rva = rva;
		}
	}
	return h;
}

BOOL FreeLibrary(HANDLE h)
{
	Module *m = obj_get(h, K_MODULE);
	if (!m)
		return 0;
	free(m->data);
	obj_delete(h);
	return 1;
}

/* a directory entry's name matches an id, or a name when name is given */
static int entry_matches(Module *m, const uint8_t *entry, uint32_t id, const char *name)
{
	uint32_t n = rd32(entry);
	if (!name)
		return !(n & 0x80000000u) && n == id;
	if (!(n & 0x80000000u))
		return 0;
	const uint8_t *s = m->data + m->rsrc_off + (n & 0x7FFFFFFF);
	int len = rd16(s);
	if ((int)strlen(name) != len)
		return 0;
	for (int i = 0; i < len; i++) {
		int c = rd16(s + 2 + 2 * i);
		if (c >= 'a' && c <= 'z') c -= 32;
		int d = name[i];
		if (d >= 'a' && d <= 'z') d -= 32;
		if (c != d)
			return 0;
	}
	return 1;
}

static const uint8_t *find_in_dir(Module *m, uint32_t dir, uint32_t id, const char *name, uint32_t *next)
{
	const uint8_t *d = m->data + m->rsrc_off + dir;
	int count = rd16(d + 12) + rd16(d + 14);
	for (int i = 0; i < count; i++) {
		const uint8_t *e = d + 16 + 8 * i;
		if (id == (uint32_t)-1 || entry_matches(m, e, id, name)) {
			*next = rd32(e + 4);
			return e;
		}
	}
	return NULL;
}

/* resource data of the given type (id or name) and id, any language */
static const uint8_t *find_resource(HANDLE h, uint32_t type, const char *typename, uint32_t id, uint32_t *size)
{
	Module *m = obj_get(h, K_MODULE);
	if (!m || !m->rsrc_off)
		return NULL;
	uint32_t next;
	if (!find_in_dir(m, 0, type, typename, &next) || !(next & 0x80000000u))
		return NULL;
	if (!find_in_dir(m, next & 0x7FFFFFFF, id, NULL, &next) || !(next & 0x80000000u))
		return NULL;
	if (!find_in_dir(m, next & 0x7FFFFFFF, (uint32_t)-1, NULL, &next) || (next & 0x80000000u))
		return NULL;
	const uint8_t *leaf = m->data + m->rsrc_off + next;
	uint32_t off = rd32(leaf) - m->rsrc_rva + m->rsrc_off;
	*size = rd32(leaf + 4);
	if (off + *size > (uint32_t)m->size)
		return NULL;
	return m->data + off;
}

/* size is the buffer's length in characters: the string, cut to fit, and its terminator fill it. */
int LoadString(HANDLE h, uint32_t id, WCHAR *buffer, int size)
{
	uint32_t len;
	const uint8_t *block = find_resource(h, 6, NULL, id / 16 + 1, &len);
	int max = size - 1;		/* size counts characters, the terminator among them */
	if (buffer && max >= 0)
		buffer[0] = 0;
	if (!block || !buffer || max < 0)
		return 0;
	const uint8_t *p = block;
	for (uint32_t i = 0; i < id % 16; i++)
		p += 2 + 2 * rd16(p);
	int n = rd16(p);
	if (n > max)
		n = max;
	for (int i = 0; i < n; i++)
		buffer[i] = rd16(p + 2 + 2 * i);
	buffer[n] = 0;
	return n;
}

static HANDLE bitmap_from_pixbuf(GdkPixbuf *pb)
{
	if (!pb)
		return NULL;
	int w = gdk_pixbuf_get_width(pb), h = gdk_pixbuf_get_height(pb);
	int channels = gdk_pixbuf_get_n_channels(pb), rowstride = gdk_pixbuf_get_rowstride(pb);
	const guchar *src = gdk_pixbuf_read_pixels(pb);
	cairo_surface_t *s = cairo_image_surface_create(CAIRO_FORMAT_ARGB32, w, h);
	cairo_surface_flush(s);
	uint32_t *dst = (uint32_t *)cairo_image_surface_get_data(s);
	int stride = cairo_image_surface_get_stride(s) / 4;
	for (int y = 0; y < h; y++)
		for (int x = 0; x < w; x++) {
			const guchar *p = src + y * rowstride + x * channels;
			uint32_t a = channels == 4 ? p[3] : 255;
			dst[y * stride + x] = a << 24 | (p[0] * a / 255) << 16 | (p[1] * a / 255) << 8 | (p[2] * a / 255);
		}
	cairo_surface_mark_dirty(s);
	HANDLE hb = bitmap_from_surface(s);
	cairo_surface_destroy(s);
	g_object_unref(pb);
	return hb;
}

HANDLE LoadBitmapFromResource(HANDLE hdc, uint32_t id, const WCHAR *type, HANDLE module)
{
	(void)hdc;
	char *t = utf16_to_utf8(type, -1);
	uint32_t size;
	const uint8_t *data = find_resource(module, 0, t, id, &size);
	free(t);
	if (!data)
		return NULL;
	GdkPixbufLoader *loader = gdk_pixbuf_loader_new();
	GdkPixbuf *pb = NULL;
	if (gdk_pixbuf_loader_write(loader, data, size, NULL) && gdk_pixbuf_loader_close(loader, NULL)) {
		pb = gdk_pixbuf_loader_get_pixbuf(loader);
		if (pb)
			g_object_ref(pb);
	}
	g_object_unref(loader);
	return bitmap_from_pixbuf(pb);
}

static HANDLE load_file(const WCHAR *name)
{
	char *utf8 = utf16_to_utf8(name, -1), *path = device_path(utf8);
	GdkPixbuf *pb = gdk_pixbuf_new_from_file(path, NULL);
	free(utf8);
	free(path);
	return bitmap_from_pixbuf(pb);
}

HANDLE LoadBitmapFromFilename(HANDLE hdc, const WCHAR *name) { (void)hdc; return load_file(name); }
HANDLE SHLoadDIBitmap(const WCHAR *name) { return load_file(name); }

int SystemBytesFree(void)
{
	struct sysinfo si;
	if (sysinfo(&si) != 0)
		return 0;
	unsigned long long bytes = (unsigned long long)si.freeram * si.mem_unit;
	return bytes > 0x7FFFFFFF ? 0x7FFFFFFF : (int)bytes;
}
