/* Stand-in for coredll's GDI: device contexts drawing into 32-bit pixel surfaces (cairo image
   surfaces). A window DC draws into a surface of that X window's size, copied to the window on
   ReleaseDC through the stand-in's own X connection. */
#include "wince.h"
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <X11/extensions/XRes.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <pthread.h>

int obj_kind(HANDLE h);

typedef struct { uint32_t color; int null; } Brush;
typedef struct { uint32_t color; int null; int width; } Pen;
typedef struct { char face[64]; int height; int bold, italic, underline, strike; } FontObj;
typedef struct {
	HANDLE bitmap, brush, pen, font;
	unsigned long xwin;
	uint32_t text, bk;
	int bkmode, vx, vy;
} DC;
typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct { int32_t cx, cy; } SIZE;

/* stock objects */
static HANDLE stock_white_brush, stock_black_brush, stock_null_brush, stock_black_pen, stock_white_pen,
	stock_null_pen, stock_font, stock_mono;
static pthread_mutex_t gdi_lock = PTHREAD_MUTEX_INITIALIZER;

static uint32_t px(uint32_t colorref)	/* COLORREF 0x00BBGGRR to pixel 0xFFRRGGBB */
{
	return 0xFF000000u | (colorref & 0xFF) << 16 | (colorref & 0xFF00) | (colorref >> 16 & 0xFF);
}

HANDLE bitmap_new(int w, int h, int mono)
{
	HANDLE hb;
	Bitmap *b = obj_new(K_BITMAP, sizeof(Bitmap), &hb);
	b->w = w > 0 ? w : 1;
	b->h = h > 0 ? h : 1;
	b->mono = mono;
	b->s = cairo_image_surface_create(CAIRO_FORMAT_RGB24, b->w, b->h);
	if (mono) {
		cairo_t *cr = cairo_create(b->s);
		cairo_set_source_rgb(cr, 0, 0, 0);
		cairo_paint(cr);
		cairo_destroy(cr);
	}
	return hb;
}

HANDLE bitmap_from_surface(cairo_surface_t *s)
{
	int w = cairo_image_surface_get_width(s), h = cairo_image_surface_get_height(s);
	HANDLE hb = bitmap_new(w, h, 0);
	Bitmap *b = obj_get(hb, K_BITMAP);
	cairo_t *cr = cairo_create(b->s);
	cairo_set_source_rgb(cr, 1, 1, 1);	/* see-through parts of an image show white */
	cairo_paint(cr);
	cairo_set_source_surface(cr, s, 0, 0);
	cairo_paint(cr);
	cairo_destroy(cr);
	return hb;
}

static HANDLE new_brush(uint32_t color, int null)
{
	HANDLE h;
	Brush *b = obj_new(K_BRUSH, sizeof(Brush), &h);
	b->color = color;
	b->null = null;
	return h;
}

static HANDLE new_pen(uint32_t color, int null, int width)
{
	HANDLE h;
	Pen *p = obj_new(K_PEN, sizeof(Pen), &h);
	p->color = color;
	p->null = null;
	p->width = width > 0 ? width : 1;
	return h;
}

static void stock_init(void)
{
	if (stock_mono)
		return;
	stock_white_brush = new_brush(0xFFFFFF, 0);
	stock_black_brush = new_brush(0, 0);
	stock_null_brush = new_brush(0, 1);
	stock_black_pen = new_pen(0, 0, 1);
	stock_white_pen = new_pen(0xFFFFFF, 0, 1);
	stock_null_pen = new_pen(0, 1, 1);
	FontObj *f = obj_new(K_FONT, sizeof(FontObj), &stock_font);
	strcpy(f->face, "Tahoma");
	f->height = 12;
	stock_mono = bitmap_new(1, 1, 1);
}

static int is_stock(HANDLE h)
{
	return h == stock_white_brush || h == stock_black_brush || h == stock_null_brush || h == stock_black_pen
		|| h == stock_white_pen || h == stock_null_pen || h == stock_font || h == stock_mono;
}

/* ---- X windows ---- */
static Display *dpy;
typedef struct { unsigned long xwin; HANDLE bitmap; } WinSurface;
static WinSurface wins[64];

/* a window of a form that is gone: nothing to draw on, and not an error of the program's */
static int ignore_error(Display *d, XErrorEvent *e) { return 0; }

static Display *display(void)
{
	if (!dpy) {
		XInitThreads();
		dpy = XOpenDisplay(NULL);
	}
	return dpy;
}

static HANDLE window_bitmap(unsigned long xwin)
{
	int w = 240, h = 320;
	if (xwin && display()) {
		Window root;
		int x, y;
		unsigned int ww, hh, bw, depth;
		XErrorHandler old = XSetErrorHandler(ignore_error);
		if (XGetGeometry(dpy, xwin, &root, &x, &y, &ww, &hh, &bw, &depth)) {
			w = ww;
			h = hh;
		}
		XSync(dpy, False);
		XSetErrorHandler(old);
	}
	int free_slot = -1;
	for (int i = 0; i < 64; i++) {
		if (wins[i].bitmap && wins[i].xwin == xwin) {
			Bitmap *b = obj_get(wins[i].bitmap, K_BITMAP);
			if (b && b->w == w && b->h == h)
				return wins[i].bitmap;
			if (b) {
				HANDLE nb = bitmap_new(w, h, 0);
				Bitmap *n = obj_get(nb, K_BITMAP);
				cairo_t *cr = cairo_create(n->s);
				cairo_set_source_surface(cr, b->s, 0, 0);
				cairo_paint(cr);
				cairo_destroy(cr);
				cairo_surface_destroy(b->s);
				obj_delete(wins[i].bitmap);
				wins[i].bitmap = nb;
				return nb;
			}
		}
		if (!wins[i].bitmap && free_slot < 0)
			free_slot = i;
	}
	if (free_slot < 0)
		free_slot = 0;
	wins[free_slot].xwin = xwin;
	wins[free_slot].bitmap = bitmap_new(w, h, 0);
	return wins[free_slot].bitmap;
}

static void flush_window(DC *dc)
{
	if (!dc->xwin || !display())
		return;
	Bitmap *b = obj_get(dc->bitmap, K_BITMAP);
	if (!b)
		return;
	cairo_surface_flush(b->s);
	int screen = DefaultScreen(dpy);
	XImage *img = XCreateImage(dpy, DefaultVisual(dpy, screen), DefaultDepth(dpy, screen), ZPixmap, 0,
		(char *)cairo_image_surface_get_data(b->s), b->w, b->h, 32, cairo_image_surface_get_stride(b->s));
	if (!img)
		return;
	XErrorHandler old = XSetErrorHandler(ignore_error);
	GC gc = XCreateGC(dpy, dc->xwin, 0, NULL);
	XPutImage(dpy, dc->xwin, gc, img, 0, 0, 0, 0, b->w, b->h);
	XFreeGC(dpy, gc);
	img->data = NULL;
	XDestroyImage(img);
	XSync(dpy, False);
	XSetErrorHandler(old);
}

/* GetCapture: this process's form window, the largest top-level X window it owns, and its first child */
HANDLE GetCapture(void)
{
	if (!display())
		return NULL;
	Window root = DefaultRootWindow(dpy), r, parent, *kids = NULL, best = 0;
	unsigned int n = 0;
	long best_area = -1;
	if (!XQueryTree(dpy, root, &r, &parent, &kids, &n))
		return NULL;
	for (unsigned int i = 0; i < n; i++) {
		XResClientIdSpec spec = { kids[i], XRES_CLIENT_ID_PID_MASK };
		long nvalues = 0;
		XResClientIdValue *values = NULL;
		if (XResQueryClientIds(dpy, 1, &spec, &nvalues, &values) != Success)
			continue;
		int ours = 0;
		for (long v = 0; v < nvalues; v++)
			if (XResGetClientPid(&values[v]) == getpid())
				ours = 1;
		XResClientIdsDestroy(nvalues, values);
		XWindowAttributes a;
		if (!ours || !XGetWindowAttributes(dpy, kids[i], &a))
			continue;
		if ((long)a.width * a.height > best_area) {
			best_area = (long)a.width * a.height;
			best = kids[i];
		}
	}
	if (kids)
		XFree(kids);
	if (!best)
		return NULL;
	Window *sub = NULL;
	if (XQueryTree(dpy, best, &r, &parent, &sub, &n) && n > 0)
		best = sub[0];
	if (sub)
		XFree(sub);
	return (HANDLE)best;
}

/* ---- DCs ---- */
static HANDLE new_dc(unsigned long xwin, HANDLE bitmap)
{
	stock_init();
	HANDLE h;
	DC *dc = obj_new(K_DC, sizeof(DC), &h);
	dc->bitmap = bitmap;
	dc->xwin = xwin;
	dc->brush = stock_white_brush;
	dc->pen = stock_black_pen;
	dc->font = stock_font;
	dc->text = 0;
	dc->bk = 0xFFFFFF;
	dc->bkmode = 2;
	return h;
}

HANDLE GetDC(HANDLE hwnd)
{
	pthread_mutex_lock(&gdi_lock);
	stock_init();
	HANDLE h = new_dc((unsigned long)hwnd, window_bitmap((unsigned long)hwnd));
	pthread_mutex_unlock(&gdi_lock);
	return h;
}

int ReleaseDC(HANDLE hwnd, HANDLE hdc)
{
	(void)hwnd;
	DC *dc = obj_get(hdc, K_DC);
	if (!dc)
		return 0;
	flush_window(dc);
	obj_delete(hdc);
	return 1;
}

HANDLE CreateCompatibleDC(HANDLE hdc)
{
	(void)hdc;
	stock_init();
	return new_dc(0, stock_mono);
}

BOOL DeleteDC(HANDLE hdc)
{
	if (!obj_get(hdc, K_DC))
		return 0;
	obj_delete(hdc);
	return 1;
}

HANDLE CreateCompatibleBitmap(HANDLE hdc, int w, int h)
{
	DC *dc = obj_get(hdc, K_DC);
	Bitmap *b = dc ? obj_get(dc->bitmap, K_BITMAP) : NULL;
	return bitmap_new(w, h, b && b->mono);
}

HANDLE CreateBitmap(int w, int h, uint32_t planes, uint32_t bpp, void *bits)
{
	(void)bits;
	return bitmap_new(w, h, planes * bpp == 1);
}

BOOL DeleteObject(HANDLE h)
{
	if (is_stock(h))
		return 1;
	int kind = obj_kind(h);
	if (kind == K_BITMAP) {
		Bitmap *b = obj_get(h, K_BITMAP);
		for (int i = 0; i < 64; i++)
			if (wins[i].bitmap == h)
				return 0;
		cairo_surface_destroy(b->s);
	}
	if (kind == K_BITMAP || kind == K_BRUSH || kind == K_PEN || kind == K_FONT) {
		obj_delete(h);
		return 1;
	}
	return 0;
}

HANDLE SelectObject(HANDLE hdc, HANDLE h)
{
	DC *dc = obj_get(hdc, K_DC);
	if (!dc)
		return NULL;
	HANDLE old = NULL;
	switch (obj_kind(h)) {
	case K_BITMAP: old = dc->bitmap; dc->bitmap = h; break;
	case K_BRUSH: old = dc->brush; dc->brush = h; break;
	case K_PEN: old = dc->pen; dc->pen = h; break;
	case K_FONT: old = dc->font; dc->font = h; break;
	}
	return old;
}

HANDLE GetStockObject(int which)
{
	stock_init();
	switch (which) {
	case 0: return stock_white_brush;
	case 4: return stock_black_brush;
	case 5: return stock_null_brush;
	case 6: return stock_white_pen;
	case 7: return stock_black_pen;
	case 8: return stock_null_pen;
	}
	return stock_font;
}

HANDLE CreateSolidBrush(uint32_t color) { return new_brush(color, 0); }
HANDLE CreatePen(int style, int width, uint32_t color) { return new_pen(color, style == 5, width); }

uint32_t SetTextColor(HANDLE hdc, uint32_t color)
{
	DC *dc = obj_get(hdc, K_DC);
	if (!dc)
		return 0xFFFFFFFF;
	uint32_t old = dc->text;
	dc->text = color;
	return old;
}

uint32_t SetBkColor(HANDLE hdc, uint32_t color)
{
	DC *dc = obj_get(hdc, K_DC);
	if (!dc)
		return 0xFFFFFFFF;
	uint32_t old = dc->bk;
	dc->bk = color;
	return old;
}

int SetBkMode(HANDLE hdc, int mode)
{
	DC *dc = obj_get(hdc, K_DC);
	if (!dc)
		return 0;
	int old = dc->bkmode;
	dc->bkmode = mode;
	return old;
}

BOOL SetViewportOrgEx(HANDLE hdc, int x, int y, int32_t *old)
{
	DC *dc = obj_get(hdc, K_DC);
	if (!dc)
		return 0;
	if (old) {
		old[0] = dc->vx;
		old[1] = dc->vy;
	}
	dc->vx = x;
	dc->vy = y;
	return 1;
}

/* pixel access */
static uint32_t *pixels(Bitmap *b, int *stride)
{
	cairo_surface_flush(b->s);
	*stride = cairo_image_surface_get_stride(b->s) / 4;
	return (uint32_t *)cairo_image_surface_get_data(b->s);
}

static void fill(Bitmap *b, int x0, int y0, int x1, int y1, uint32_t colorref)
{
	if (x0 < 0) x0 = 0;
	if (y0 < 0) y0 = 0;
	if (x1 > b->w) x1 = b->w;
	if (y1 > b->h) y1 = b->h;
	int stride;
	uint32_t *p = pixels(b, &stride);
	uint32_t c = px(colorref);
	if (b->mono)
		c = (colorref & 0xFFFFFF) == 0 ? 0xFF000000u : 0xFFFFFFFFu;
	for (int y = y0; y < y1; y++)
		for (int x = x0; x < x1; x++)
			p[y * stride + x] = c;
	cairo_surface_mark_dirty(b->s);
}

int FillRect(HANDLE hdc, RECT *r, HANDLE hbrush)
{
	DC *dc = obj_get(hdc, K_DC);
	Brush *br = obj_get(hbrush, K_BRUSH);
	Bitmap *b = dc ? obj_get(dc->bitmap, K_BITMAP) : NULL;
	if (!b || !br || !r)
		return 0;
	if (!br->null)
		fill(b, r->left + dc->vx, r->top + dc->vy, r->right + dc->vx, r->bottom + dc->vy, br->color);
	return 1;
}

BOOL Rectangle(HANDLE hdc, int l, int t, int r, int btm)
{
	DC *dc = obj_get(hdc, K_DC);
	Bitmap *b = dc ? obj_get(dc->bitmap, K_BITMAP) : NULL;
	if (!b)
		return 0;
	Brush *br = obj_get(dc->brush, K_BRUSH);
	Pen *pen = obj_get(dc->pen, K_PEN);
	l += dc->vx; r += dc->vx; t += dc->vy; btm += dc->vy;
	if (br && !br->null)
		fill(b, l, t, r, btm, br->color);
	if (pen && !pen->null) {
		int w = pen->width;
		fill(b, l, t, r, t + w, pen->color);
		fill(b, l, btm - w, r, btm, pen->color);
		fill(b, l, t, l + w, btm, pen->color);
		fill(b, r - w, t, r, btm, pen->color);
	}
	return 1;
}

/* ---- blits ---- */
static uint32_t rop_apply(uint32_t rop, uint32_t d, uint32_t s)
{
	switch (rop) {
	case 0x008800C6: return d & s;		/* SRCAND */
	case 0x00EE0086: return d | s;		/* SRCPAINT */
	case 0x00660046: return d ^ s;		/* SRCINVERT */
	}
	return s;				/* SRCCOPY */
}

static void blit(DC *dst, int x, int y, int w, int h, DC *src, int sx, int sy, int sw, int sh, uint32_t rop)
{
	Bitmap *db = obj_get(dst->bitmap, K_BITMAP), *sb = obj_get(src->bitmap, K_BITMAP);
	if (!db || !sb || w <= 0 || h <= 0 || sw <= 0 || sh <= 0)
		return;
	x += dst->vx; y += dst->vy; sx += src->vx; sy += src->vy;
	int dstride, sstride;
	uint32_t *dp = pixels(db, &dstride), *spx = pixels(sb, &sstride);
	uint32_t white = px(0xFFFFFF), black = px(0), srcbk = px(src->bk) & 0xFFFFFF;
	uint32_t to_bk = px(dst->bk), to_text = px(dst->text);
	uint32_t *copy = NULL;
	if (db == sb) {		/* overlapping blit within one bitmap */
		copy = malloc((size_t)sstride * sb->h * 4);
		memcpy(copy, spx, (size_t)sstride * sb->h * 4);
		spx = copy;
	}
	for (int j = 0; j < h; j++) {
		int dy = y + j, syy = sy + (int)((long)j * sh / h);
		if (dy < 0 || dy >= db->h || syy < 0 || syy >= sb->h)
			continue;
		for (int i = 0; i < w; i++) {
			int dx = x + i, sxx = sx + (int)((long)i * sw / w);
			if (dx < 0 || dx >= db->w || sxx < 0 || sxx >= sb->w)
				continue;
			uint32_t s = spx[syy * sstride + sxx] | 0xFF000000u;
			if (db->mono && !sb->mono)		/* colour to mono: the source's background colour is white */
				s = (s & 0xFFFFFF) == srcbk ? white : black;
			else if (!db->mono && sb->mono)		/* mono to colour: white is the background colour, black the text colour */
				s = (s & 0xFFFFFF) ? to_bk : to_text;
			uint32_t *d = &dp[dy * dstride + dx];
			*d = rop_apply(rop, *d, s) | 0xFF000000u;
		}
	}
	free(copy);
	cairo_surface_mark_dirty(db->s);
}

BOOL BitBlt(HANDLE hdst, int x, int y, int w, int h, HANDLE hsrc, int sx, int sy, uint32_t rop)
{
	DC *dst = obj_get(hdst, K_DC), *src = obj_get(hsrc, K_DC);
	if (!dst || !src)
		return 0;
	blit(dst, x, y, w, h, src, sx, sy, w, h, rop);
	return 1;
}

BOOL StretchBlt(HANDLE hdst, int x, int y, int w, int h, HANDLE hsrc, int sx, int sy, int sw, int sh, uint32_t rop)
{
	DC *dst = obj_get(hdst, K_DC), *src = obj_get(hsrc, K_DC);
	if (!dst || !src)
		return 0;
	blit(dst, x, y, w, h, src, sx, sy, sw, sh, rop);
	return 1;
}

BOOL DrawIconEx(HANDLE hdc, int x, int y, HANDLE icon, int w, int h, uint32_t step, HANDLE brush, uint32_t flags)
{
	(void)step; (void)brush; (void)flags;
	DC *dst = obj_get(hdc, K_DC), *src = obj_get(icon, K_DC);
	if (!dst || !src)
		return 0;
	Bitmap *sb = obj_get(src->bitmap, K_BITMAP);
	if (w <= 0) w = sb ? sb->w : 0;
	if (h <= 0) h = sb ? sb->h : 0;
	blit(dst, x, y, w, h, src, 0, 0, w, h, 0x00CC0020);
	return 1;
}

/* ---- text ---- */
typedef struct {
	int32_t lfHeight, lfWidth, lfEscapement, lfOrientation, lfWeight;
	uint8_t lfItalic, lfUnderline, lfStrikeOut, lfCharSet, lfOutPrecision, lfClipPrecision, lfQuality, lfPitchAndFamily;
	WCHAR lfFaceName[32];
} LOGFONTW;

HANDLE CreateFontIndirect(const LOGFONTW *lf)
{
	HANDLE h;
	FontObj *f = obj_new(K_FONT, sizeof(FontObj), &h);
	char *face = utf16_to_utf8(lf->lfFaceName, -1);
	strncpy(f->face, *face ? face : "Tahoma", sizeof f->face - 1);
	free(face);
	f->height = lf->lfHeight < 0 ? -lf->lfHeight : (lf->lfHeight ? lf->lfHeight : 12);
	f->bold = lf->lfWeight >= 600;
	f->italic = lf->lfItalic;
	f->underline = lf->lfUnderline;
	f->strike = lf->lfStrikeOut;
	return h;
}

static cairo_t *text_context(DC *dc, Bitmap *b, cairo_surface_t **scratch)
{
	*scratch = NULL;
	cairo_surface_t *s = b ? b->s : (*scratch = cairo_image_surface_create(CAIRO_FORMAT_RGB24, 1, 1));
	cairo_t *cr = cairo_create(s);
	FontObj *f = obj_get(dc->font, K_FONT);
	if (!f)
		f = obj_get(stock_font, K_FONT);
	cairo_select_font_face(cr, f->face, f->italic ? CAIRO_FONT_SLANT_ITALIC : CAIRO_FONT_SLANT_NORMAL,
		f->bold ? CAIRO_FONT_WEIGHT_BOLD : CAIRO_FONT_WEIGHT_NORMAL);
	cairo_set_font_size(cr, f->height);
	return cr;
}

static void free_text_context(cairo_t *cr, cairo_surface_t *scratch)
{
	cairo_destroy(cr);
	if (scratch)
		cairo_surface_destroy(scratch);
}

static double text_width(cairo_t *cr, const char *utf8)
{
	cairo_text_extents_t te;
	cairo_text_extents(cr, utf8, &te);
	return te.x_advance;
}

/* draws one line with its cell's top-left at (x, y) in device coordinates */
static void draw_line(cairo_t *cr, DC *dc, double x, double y, const char *utf8)
{
	cairo_font_extents_t fe;
	cairo_font_extents(cr, &fe);
	double w = text_width(cr, utf8);
	if (dc->bkmode == 2) {
		uint32_t c = px(dc->bk);
		cairo_set_source_rgb(cr, (c >> 16 & 0xFF) / 255.0, (c >> 8 & 0xFF) / 255.0, (c & 0xFF) / 255.0);
		cairo_rectangle(cr, x, y, w, fe.ascent + fe.descent);
		cairo_fill(cr);
	}
	uint32_t c = px(dc->text);
	cairo_set_source_rgb(cr, (c >> 16 & 0xFF) / 255.0, (c >> 8 & 0xFF) / 255.0, (c & 0xFF) / 255.0);
	cairo_move_to(cr, x, y + fe.ascent);
	cairo_show_text(cr, utf8);
	FontObj *f = obj_get(dc->font, K_FONT);
	if (f && (f->underline || f->strike)) {
		cairo_set_line_width(cr, 1);
		double ly = f->underline ? y + fe.ascent + 1.5 : y + fe.ascent * 0.6;
		cairo_move_to(cr, x, ly);
		cairo_line_to(cr, x + w, ly);
		cairo_stroke(cr);
	}
}

BOOL ExtTextOut(HANDLE hdc, int x, int y, uint32_t options, RECT *rect, const WCHAR *text, uint32_t count, int *dx)
{
	(void)options; (void)rect; (void)dx;
	DC *dc = obj_get(hdc, K_DC);
	Bitmap *b = dc ? obj_get(dc->bitmap, K_BITMAP) : NULL;
	if (!b)
		return 0;
	char *utf8 = utf16_to_utf8(text, count);
	cairo_surface_t *scratch;
	cairo_t *cr = text_context(dc, b, &scratch);
	draw_line(cr, dc, x + dc->vx, y + dc->vy, utf8);
	free_text_context(cr, scratch);
	cairo_surface_mark_dirty(b->s);
	free(utf8);
	return 1;
}

BOOL GetTextExtentExPoint(HANDLE hdc, const WCHAR *text, int count, int max, int *fit, int *dx, SIZE *size)
{
	DC *dc = obj_get(hdc, K_DC);
	if (!dc)
		return 0;
	cairo_surface_t *scratch;
	cairo_t *cr = text_context(dc, NULL, &scratch);
	cairo_font_extents_t fe;
	cairo_font_extents(cr, &fe);
	int fits = 0;
	for (int i = 1; i <= count; i++) {
		char *prefix = utf16_to_utf8(text, i);
		int w = (int)(text_width(cr, prefix) + 0.5);
		free(prefix);
		if (dx)
			dx[i - 1] = w;
		if (w <= max)
			fits = i;
	}
	char *all = utf16_to_utf8(text, count);
	if (size) {
		size->cx = (int)(text_width(cr, all) + 0.5);
		size->cy = (int)(fe.ascent + fe.descent + 0.5);
	}
	if (fit)
		*fit = fits;
	free(all);
	free_text_context(cr, scratch);
	return 1;
}

BOOL GetTextExtentPoint32(HANDLE hdc, const WCHAR *text, int count, SIZE *size)
{
	return GetTextExtentExPoint(hdc, text, count, 0, NULL, NULL, size);
}

#define DT_CENTER 0x1
#define DT_RIGHT 0x2
#define DT_VCENTER 0x4
#define DT_BOTTOM 0x8
#define DT_WORDBREAK 0x10
#define DT_SINGLELINE 0x20
#define DT_NOCLIP 0x100
#define DT_CALCRECT 0x400

int DrawText(HANDLE hdc, const WCHAR *text, int count, RECT *r, uint32_t fmt)
{
	DC *dc = obj_get(hdc, K_DC);
	Bitmap *b = dc ? obj_get(dc->bitmap, K_BITMAP) : NULL;
	if (!dc || !r)
		return 0;
	char *utf8 = utf16_to_utf8(text, count);
	cairo_surface_t *scratch;
	cairo_t *cr = text_context(dc, (fmt & DT_CALCRECT) ? NULL : b, &scratch);
	cairo_font_extents_t fe;
	cairo_font_extents(cr, &fe);
	double lh = fe.ascent + fe.descent;
	int width = r->right - r->left;

	/* break into lines: at newlines, and at spaces to fit the width with DT_WORDBREAK */
	char *lines[256];
	int n = 0;
	char *rest = utf8;
	while (rest && n < 256) {
		char *nl = (fmt & DT_SINGLELINE) ? NULL : strchr(rest, '\n');
		if (nl)
			*nl = 0;
		if ((fmt & DT_WORDBREAK) && !(fmt & DT_SINGLELINE)) {
			char *line = rest;
			while (*line && n < 256) {
				char *end = line, *cut = NULL;
				for (char *p = line; ; p++) {
					if (*p == ' ' || *p == 0) {
						char save = *p;
						*p = 0;
						double w = text_width(cr, line);
						*p = save;
						if (w > width && cut)
							break;
						cut = p;
						if (!*p)
							break;
					}
				}
				end = cut;
				char save = *end;
				*end = 0;
				lines[n++] = strdup(line);
				*end = save;
				line = *end ? end + 1 : end;
			}
			if (!*rest && n < 256)
				lines[n++] = strdup("");
		} else
			lines[n++] = strdup(rest);
		rest = nl ? nl + 1 : NULL;
	}

	double total = n * lh;
	double y = r->top;
	if (fmt & DT_SINGLELINE) {
		if (fmt & DT_VCENTER)
			y = r->top + ((r->bottom - r->top) - lh) / 2;
		else if (fmt & DT_BOTTOM)
			y = r->bottom - lh;
	}
	if (fmt & DT_CALCRECT) {
		double maxw = 0;
		for (int i = 0; i < n; i++) {
			double w = text_width(cr, lines[i]);
			if (w > maxw)
				maxw = w;
		}
		if (!(fmt & DT_WORDBREAK))
			r->right = r->left + (int)(maxw + 0.5);
		r->bottom = r->top + (int)(total + 0.5);
	} else if (b) {
		if (!(fmt & DT_NOCLIP)) {
			cairo_rectangle(cr, r->left + dc->vx, r->top + dc->vy, width, r->bottom - r->top);
			cairo_clip(cr);
		}
		for (int i = 0; i < n; i++) {
			double w = text_width(cr, lines[i]);
			double x = r->left;
			if (fmt & DT_CENTER)
				x = r->left + (width - w) / 2;
			else if (fmt & DT_RIGHT)
				x = r->right - w;
			draw_line(cr, dc, x + dc->vx, y + i * lh + dc->vy, lines[i]);
		}
		cairo_surface_mark_dirty(b->s);
	}
	for (int i = 0; i < n; i++)
		free(lines[i]);
	free_text_context(cr, scratch);
	free(utf8);
	return (int)(total + 0.5);
}
