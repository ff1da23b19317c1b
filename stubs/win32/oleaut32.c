/*
 * oleaut32.c - a small stand-in for oleaut32's SysAllocString, written for this project.
 * Mono passes the string as UTF-8 (CharSet.Auto); the result is a BSTR laid out as Windows
 * and Mono's Marshal.FreeBSTR expect: a 4-byte byte count, the UTF-16 text, a 2-byte NUL,
 * and the pointer to the text.
 */
#include "win32.h"
#include <stdlib.h>
#include <string.h>

API WCHAR *SysAllocString(const char *s)
{
	const unsigned char *p = (const unsigned char *)s, *end;
	size_t n = 0;
	uint32_t c;
	WCHAR *w;
	char *b;

	if (!s)
		return errno = 0, NULL;
	end = p + strlen(s);
	if (!(b = malloc(4 + 4 * (size_t)(end - p) + 2)))
		return (WCHAR *)(intptr_t)w32_fail(ERROR_NOT_ENOUGH_MEMORY);
	w = (WCHAR *)(b + 4);
	while (p < end) {
		c = w32_utf8_next(&p, end);
		if (c >= 0x10000) {
			w[n++] = (WCHAR)(0xD800 + ((c - 0x10000) >> 10));
			c = 0xDC00 + (c & 0x3FF);
		}
		w[n++] = (WCHAR)c;
	}
	w[n] = 0;
	*(uint32_t *)b = (uint32_t)(2 * n);
	return errno = 0, w;
}
