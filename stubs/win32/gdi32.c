/*
 * gdi32.c - a small stand-in for the gdi32 entry points the runtime imports, written for this
 * project. There is no display: device contexts, bitmaps and palettes are bookkeeping objects
 * (what is selected into which context), and drawing calls report the scan lines they were
 * given and draw nothing.
 */
#include "win32.h"
#include <pthread.h>
#include <stdlib.h>

enum { K_PALETTE, K_BITMAP, K_DC, K_SLOTS = K_BITMAP + 1 };

typedef struct gdiobj {
	struct gdiobj *next;
	int kind;
	struct gdiobj *sel[K_SLOTS];		/* a DC: what is selected into it */
} gdiobj;

/* the stock palette and bitmap a new DC holds */
static gdiobj stock_palette = { NULL, K_PALETTE, { NULL } }, stock_bitmap = { NULL, K_BITMAP, { NULL } };
static gdiobj *objs;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static gdiobj *new_obj(int kind)
{
	gdiobj *o = calloc(1, sizeof *o);

	if (!o)
		return (gdiobj *)(intptr_t)w32_fail(ERROR_NOT_ENOUGH_MEMORY);
	o->kind = kind;
	if (kind == K_DC) {			/* a new DC holds the default objects */
		o->sel[K_PALETTE] = &stock_palette;
		o->sel[K_BITMAP] = &stock_bitmap;
	}
	pthread_mutex_lock(&lock);
	o->next = objs;
	objs = o;
	pthread_mutex_unlock(&lock);
	errno = 0;
	return o;
}

/* h as an object of ours (stock included), or NULL */
static gdiobj *obj(const void *h)
{
	gdiobj *o;

	if (!h)
		return NULL;
	if (h == &stock_palette || h == &stock_bitmap)
		return (gdiobj *)h;
	pthread_mutex_lock(&lock);
	for (o = objs; o && o != h; o = o->next)
		;
	pthread_mutex_unlock(&lock);
	return o;
}

static gdiobj *dc(const void *h)
{
	gdiobj *o = obj(h);
	return o && o->kind == K_DC ? o : NULL;
}

static BOOL delete_obj(void *h, int want_dc)
{
	gdiobj **pp, *o = NULL;

	pthread_mutex_lock(&lock);
	for (pp = &objs; *pp; pp = &(*pp)->next)
		if (*pp == h && ((*pp)->kind == K_DC) == want_dc) {
			o = *pp;
			*pp = o->next;
			break;
		}
	pthread_mutex_unlock(&lock);
	if (!o)
		return obj(h) ? (errno = 0, 1) : w32_fail(ERROR_INVALID_PARAMETER);	/* stock objects stay */
	free(o);
	return errno = 0, 1;
}

HANDLE w32_new_dc(void) { return new_obj(K_DC); }

API HANDLE CreateCompatibleDC(HANDLE hdc) { (void)hdc; return new_obj(K_DC); }
API BOOL DeleteDC(HANDLE hdc) { return delete_obj(hdc, 1); }
API BOOL DeleteObject(HANDLE h) { return delete_obj(h, 0); }

API HANDLE CreateCompatibleBitmap(HANDLE hdc, int w, int h)
{
	if (!dc(hdc) || w < 0 || h < 0)
		return (HANDLE)(intptr_t)w32_fail(ERROR_INVALID_PARAMETER);
	return new_obj(K_BITMAP);
}

API HANDLE CreateHalftonePalette(HANDLE hdc)
{
	(void)hdc;
	return new_obj(K_PALETTE);
}

/* swaps h into the DC's slot of its kind and returns what was there */
static HANDLE select_into(HANDLE hdc, HANDLE h, int palette)
{
	gdiobj *d = dc(hdc), *o = obj(h), *old;

	if (!d || !o || o->kind == K_DC || (o->kind == K_PALETTE) != palette)
		return (HANDLE)(intptr_t)w32_fail(ERROR_INVALID_PARAMETER);
	old = d->sel[o->kind];
	d->sel[o->kind] = o;
	return errno = 0, old;
}

API HANDLE SelectObject(HANDLE hdc, HANDLE h) { return select_into(hdc, h, 0); }
API HANDLE SelectPalette(HANDLE hdc, HANDLE pal, BOOL bg) { (void)bg; return select_into(hdc, pal, 1); }

/* a true-colour device has no system palette, so no entries are mapped */
API DWORD RealizePalette(HANDLE hdc)
{
	return dc(hdc) ? (errno = 0, 0) : (w32_fail(ERROR_INVALID_HANDLE), 0xFFFFFFFFu);
}

API int StretchDIBits(HANDLE hdc, int xd, int yd, int wd, int hd, int xs, int ys, int ws, int hs,
	const void *bits, const void *info, DWORD usage, DWORD rop)
{
	(void)xd; (void)yd; (void)wd; (void)hd; (void)xs; (void)ys; (void)ws; (void)usage; (void)rop;
	if (!dc(hdc) || !bits || !info)
		return w32_fail(ERROR_INVALID_PARAMETER);
	return errno = 0, hs < 0 ? -hs : hs;
}

API int SetDIBitsToDevice(HANDLE hdc, int xd, int yd, DWORD w, DWORD h, int xs, int ys, DWORD start,
	DWORD lines, const void *bits, const void *info, DWORD usage)
{
	(void)xd; (void)yd; (void)w; (void)h; (void)xs; (void)ys; (void)start; (void)usage;
	if (!dc(hdc) || !bits || !info)
		return w32_fail(ERROR_INVALID_PARAMETER);
	return errno = 0, (int)lines;
}
