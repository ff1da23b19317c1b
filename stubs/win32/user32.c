/*
 * user32.c - a small working stand-in for the user32 entry points the runtime imports, written
 * for this project: OEM <-> ANSI text (byte tables between the locale's OEM and ANSI code
 * pages, built with iconv), LoadStringW (reads the string table of a module's PE file, found
 * through the address Mono mapped it at), and the window calls, which answer as a successful
 * call does on a window that shows nothing: there is no window system here.
 */
#include "win32.h"
#include <fcntl.h>
#include <pthread.h>
#include <string.h>
#include <unistd.h>
#include <sys/mman.h>
#include <sys/stat.h>

/* ---- OEM <-> ANSI ---- */

static unsigned char to_ansi[256], to_oem[256];
static int same_cp = 1;
static pthread_once_t conv_once = PTHREAD_ONCE_INIT;

static void make_tables(void)
{
	unsigned acp = w32_acp(), oem = w32_oemcp();
	const uint16_t *ta = w32_sbcs_table(acp), *to = w32_sbcs_table(oem);
	int b, r;

	same_cp = acp == oem || !ta || !to;	/* double-byte code pages convert nothing */
	for (b = 0; b < 256; b++) {
		to_ansi[b] = to_oem[b] = (unsigned char)b;
		if (same_cp)
			continue;
		r = w32_sbcs_byte(acp, to[b]);
		to_ansi[b] = (unsigned char)(r < 0 ? '?' : r);
		r = w32_sbcs_byte(oem, ta[b]);
		to_oem[b] = (unsigned char)(r < 0 ? '?' : r);
	}
}

static BOOL convert(const unsigned char *src, unsigned char *dst, DWORD n, const unsigned char *tab)
{
	DWORD i;

	if (!src || !dst)
		return w32_fail(ERROR_INVALID_PARAMETER);
	pthread_once(&conv_once, make_tables);
	for (i = 0; i < n; i++)
		dst[i] = tab[src[i]];
	return errno = 0, 1;
}

API BOOL OemToCharBuffA(const void *src, void *dst, DWORD n)
{
	return convert(src, dst, n, to_ansi);
}

API BOOL CharToOemBuffA(const void *src, void *dst, DWORD n)
{
	return convert(src, dst, n, to_oem);
}

/* ---- LoadStringW: RT_STRING (6) blocks of 16 counted UTF-16 strings, block id/16+1 ---- */

static uint32_t rd16(const unsigned char *p) { return p[0] | p[1] << 8; }
static uint32_t rd32(const unsigned char *p) { return rd16(p) | rd16(p + 2) << 16; }

/* the entry for id (or the first entry when id < 0) in the resource directory at off */
static const unsigned char *res_find(const unsigned char *root, size_t size, uint32_t off, int id)
{
	uint32_t n, i;

	if ((size_t)off + 16 > size)
		return NULL;
	n = rd16(root + off + 12) + rd16(root + off + 14);
	for (i = 0; i < n && (size_t)off + 16 + 8 * (i + 1) <= size; i++) {
		const unsigned char *e = root + off + 16 + 8 * i;
		if (id < 0 || rd32(e) == (uint32_t)id)
			return e;
	}
	return NULL;
}

/* the file bytes at a relative virtual address, using the section table */
static const unsigned char *at_rva(const unsigned char *img, size_t size, const unsigned char *sec, int nsec, uint32_t rva, uint32_t len)
{
	for (int i = 0; i < nsec; i++, sec += 40) {
		uint32_t va = rd32(sec + 12), vs = rd32(sec + 8), raw = rd32(sec + 20), rs = rd32(sec + 16);
		if (rva >= va && rva - va < (vs > rs ? vs : rs) && (uint64_t)raw + (rva - va) + len <= size)
			return img + raw + (rva - va);
	}
	return NULL;
}

/* the counted string id in the module's file, or NULL with the error set */
static const unsigned char *find_string(const unsigned char *img, size_t size, unsigned id, uint32_t *len)
{
	const unsigned char *pe, *opt, *sec, *root, *e, *data, *s;
	uint32_t rva, rsize, nsec, dir, i;

	if (size < 64 || img[0] != 'M' || img[1] != 'Z' || (size_t)rd32(img + 60) + 24 > size)
		return (void *)(intptr_t)w32_fail(ERROR_RESOURCE_DATA_NOT_FOUND);
	pe = img + rd32(img + 60);
	opt = pe + 24;
	nsec = rd16(pe + 6);
	sec = opt + rd16(pe + 20);
	dir = rd16(opt) == 0x20b ? 112 : 96;	/* PE32+ or PE32: data directories */
	if (memcmp(pe, "PE\0\0", 4) || (size_t)(sec - img) + 40 * nsec > size || (size_t)(opt - img) + dir + 24 > size)
		return (void *)(intptr_t)w32_fail(ERROR_RESOURCE_DATA_NOT_FOUND);
	rva = rd32(opt + dir + 16);		/* directory 2: resources */
	rsize = rd32(opt + dir + 20);
	if (!rva || !(root = at_rva(img, size, sec, (int)nsec, rva, rsize)))
		return (void *)(intptr_t)w32_fail(ERROR_RESOURCE_DATA_NOT_FOUND);
	if (!(e = res_find(root, rsize, 0, 6)) || !(rd32(e + 4) & 0x80000000u))
		return (void *)(intptr_t)w32_fail(ERROR_RESOURCE_TYPE_NOT_FOUND);
	if (!(e = res_find(root, rsize, rd32(e + 4) & 0x7FFFFFFF, (int)(id / 16 + 1))) || !(rd32(e + 4) & 0x80000000u)
	    || !(e = res_find(root, rsize, rd32(e + 4) & 0x7FFFFFFF, -1)) || (rd32(e + 4) & 0x80000000u)
	    || (size_t)(rd32(e + 4)) + 8 > rsize)
		return (void *)(intptr_t)w32_fail(ERROR_RESOURCE_NAME_NOT_FOUND);
	data = root + rd32(e + 4);		/* data entry: RVA and size of the block */
	if (!(s = at_rva(img, size, sec, (int)nsec, rd32(data), rd32(data + 4))))
		return (void *)(intptr_t)w32_fail(ERROR_RESOURCE_NAME_NOT_FOUND);
	for (i = 0; i < 16; i++) {
		if ((size_t)(s - img) + 2 > size || (size_t)(s - img) + 2 + 2 * rd16(s) > size)
			break;
		if (i == id % 16) {
			*len = rd16(s);
			return s + 2;
		}
		s += 2 + 2 * rd16(s);
	}
	return (void *)(intptr_t)w32_fail(ERROR_RESOURCE_NAME_NOT_FOUND);
}

/* the StringBuilder arrives as a UTF-8 buffer of n bytes; returns the UTF-16 units copied */
API int LoadStringW(HANDLE inst, DWORD id, char *buf, int n)
{
	char path[4096], u[4];
	const unsigned char *img, *s;
	uint32_t len = 0, i, c;
	int fd, out = 0, copied = 0, k;
	struct stat st;

	if (!buf || n <= 0)
		return w32_fail(ERROR_INVALID_PARAMETER);
	buf[0] = 0;
	if (!w32_module_path(inst, path, sizeof path))
		return w32_fail(ERROR_RESOURCE_DATA_NOT_FOUND);
	if ((fd = open(path, O_RDONLY | O_CLOEXEC)) < 0)
		return w32_fail(w32_from_errno(errno));
	img = fstat(fd, &st) == 0 && st.st_size > 0 ? mmap(NULL, (size_t)st.st_size, PROT_READ, MAP_PRIVATE, fd, 0) : MAP_FAILED;
	close(fd);
	if (img == MAP_FAILED)
		return w32_fail(ERROR_RESOURCE_DATA_NOT_FOUND);
	if ((s = find_string(img, (size_t)st.st_size, id, &len)) != NULL) {
		for (i = 0; i < len; i++) {
			c = rd16(s + 2 * i);
			int pair = c >= 0xD800 && c < 0xDC00 && i + 1 < len && rd16(s + 2 * i + 2) >= 0xDC00 && rd16(s + 2 * i + 2) < 0xE000;
			if (pair)
				c = 0x10000 + ((c - 0xD800) << 10) + (rd16(s + 2 * i + 2) - 0xDC00);
			k = w32_utf8_put(c, u);
			if (out + k >= n)
				break;
			memcpy(buf + out, u, (size_t)k);
			out += k;
			copied += 1 + pair;
			i += (uint32_t)pair;
		}
		buf[out] = 0;
		errno = copied ? 0 : ERROR_RESOURCE_NAME_NOT_FOUND;
	}
	munmap((void *)img, (size_t)st.st_size);
	return copied;
}

/* ---- window calls: no window system, so nothing is shown or measured ---- */

typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct { HANDLE hdc; int erase; RECT paint; int restore, incupdate; unsigned char reserved[32]; } PAINTSTRUCT;

#define ERROR_INVALID_WINDOW_HANDLE 1400
HANDLE w32_new_dc(void);
BOOL DeleteDC(HANDLE);

static BOOL window_ok(const void *hwnd)
{
	return hwnd ? (errno = 0, 1) : w32_fail(ERROR_INVALID_WINDOW_HANDLE);
}

static BOOL empty_rect(const void *hwnd, RECT *r)
{
	if (!r)
		return w32_fail(ERROR_INVALID_PARAMETER);
	memset(r, 0, sizeof *r);
	return window_ok(hwnd);
}

API BOOL GetClientRect(HANDLE hwnd, RECT *r) { return empty_rect(hwnd, r); }
API BOOL SetWindowTextW(HANDLE hwnd, const WCHAR *s) { (void)s; return window_ok(hwnd); }
API int32_t SendMessageA(HANDLE hwnd, DWORD msg, DWORD wp, int32_t lp) { (void)hwnd; (void)msg; (void)wp; (void)lp; return errno = 0, 0; }

API HANDLE BeginPaint(HANDLE hwnd, PAINTSTRUCT *ps)
{
	if (!ps || !window_ok(hwnd))
		return (HANDLE)(intptr_t)w32_fail(ps ? ERROR_INVALID_WINDOW_HANDLE : ERROR_INVALID_PARAMETER);
	memset(ps, 0, sizeof *ps);
	ps->hdc = w32_new_dc();
	return ps->hdc;
}

API BOOL EndPaint(HANDLE hwnd, const PAINTSTRUCT *ps)
{
	(void)hwnd;
	if (ps && ps->hdc)
		DeleteDC(ps->hdc);
	return errno = 0, 1;
}
