/*
 * nls.c - the national-language part of the Windows API stand-in written for this project:
 * GetACP/GetOEMCP (the code pages Windows would pick for the locale in LC_ALL/LC_CTYPE/LANG),
 * single-byte code page tables built with iconv, and CompareStringA, which orders like the
 * Windows sort: letters case- and accent-insensitively first, then accents, then case
 * (lower before upper); symbols before digits before letters. Its bytes are read as UTF-8,
 * the form Mono's Encoding.Default gives, and a byte that starts no UTF-8 sequence is read
 * in the ANSI code page.
 */
#include "win32.h"
#include <iconv.h>
#include <pthread.h>
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <wctype.h>

/* ---- code pages of the locale ---- */

static const struct { char lang[4]; unsigned short acp, oem; } cps[] = {
	{ "cs", 1250, 852 }, { "hu", 1250, 852 }, { "pl", 1250, 852 }, { "ro", 1250, 852 },
	{ "hr", 1250, 852 }, { "sk", 1250, 852 }, { "sl", 1250, 852 }, { "sq", 1250, 852 },
	{ "bs", 1250, 852 }, { "ru", 1251, 866 }, { "uk", 1251, 866 }, { "be", 1251, 866 },
	{ "bg", 1251, 866 }, { "mk", 1251, 866 }, { "kk", 1251, 866 }, { "sr", 1251, 855 },
	{ "el", 1253, 737 }, { "tr", 1254, 857 }, { "az", 1254, 857 }, { "he", 1255, 862 },
	{ "ar", 1256, 720 }, { "fa", 1256, 720 }, { "ur", 1256, 720 }, { "et", 1257, 775 },
	{ "lv", 1257, 775 }, { "lt", 1257, 775 }, { "vi", 1258, 1258 }, { "th", 874, 874 },
	{ "ja", 932, 932 }, { "ko", 949, 949 }
};

static unsigned acp, oemcp;

static void find_cps(void)
{
	const char *l = getenv("LC_ALL");
	size_t i;

	if (!l || !*l)
		l = getenv("LC_CTYPE");
	if (!l || !*l)
		l = getenv("LANG");
	if (!l || !*l || !strncmp(l, "C", 2) || !strncmp(l, "C.", 2) || !strcmp(l, "POSIX"))
		l = "en_US";			/* no locale: as a US English system */
	acp = 1252;
	oemcp = strncmp(l, "en_US", 5) && strcmp(l, "en") ? 850 : 437;
	if (!strncmp(l, "zh", 2)) {
		acp = oemcp = strncmp(l, "zh_TW", 5) && strncmp(l, "zh_HK", 5) ? 936 : 950;
		return;
	}
	for (i = 0; i < sizeof cps / sizeof *cps; i++)
		if (!strncmp(l, cps[i].lang, 2) && (l[2] == 0 || l[2] == '_' || l[2] == '.' || l[2] == '@')) {
			acp = cps[i].acp;
			oemcp = cps[i].oem;
		}
}

static pthread_once_t cps_once = PTHREAD_ONCE_INIT;

unsigned w32_acp(void) { pthread_once(&cps_once, find_cps); return acp; }
unsigned w32_oemcp(void) { pthread_once(&cps_once, find_cps); return oemcp; }

API DWORD GetACP(void) { return w32_acp(); }
API DWORD GetOEMCP(void) { return w32_oemcp(); }

/* ---- single-byte code page tables ---- */

#define NTAB 4
static struct { unsigned cp; int ok; uint16_t map[256]; } tabs[NTAB];
static pthread_mutex_t tab_lock = PTHREAD_MUTEX_INITIALIZER;

const uint16_t *w32_sbcs_table(unsigned cp)
{
	int i, b, slot = -1;
	char name[16];
	iconv_t cd;

	pthread_mutex_lock(&tab_lock);
	for (i = 0; i < NTAB && tabs[i].cp; i++)
		if (tabs[i].cp == cp)
			slot = i;
	if (slot < 0 && i < NTAB) {
		slot = i;
		tabs[slot].cp = cp;
		snprintf(name, sizeof name, "CP%u", cp);
		if ((cd = iconv_open("UTF-16LE", name)) != (iconv_t)-1) {
			tabs[slot].ok = 1;
			for (b = 0; b < 256; b++) {
				char in = (char)b, *pi = &in, out[8], *po = out;
				size_t ni = 1, no = sizeof out;
				iconv(cd, NULL, NULL, NULL, NULL);
				/* a byte that is a lead byte or unmapped means no single-byte table */
				if (iconv(cd, &pi, &ni, &po, &no) == (size_t)-1 || no != sizeof out - 2) {
					tabs[slot].ok = 0;
					break;
				}
				tabs[slot].map[b] = (uint16_t)((unsigned char)out[0] | (unsigned char)out[1] << 8);
			}
			/* a few code pages leave bytes unassigned: those keep their own value */
			if (!tabs[slot].ok && b >= 0x80 && cp >= 1250 && cp <= 1258) {
				tabs[slot].ok = 1;
				for (; b < 256; b++) {
					char in = (char)b, *pi = &in, out[8], *po = out;
					size_t ni = 1, no = sizeof out;
					iconv(cd, NULL, NULL, NULL, NULL);
					tabs[slot].map[b] = iconv(cd, &pi, &ni, &po, &no) == (size_t)-1 ? (uint16_t)b
						: (uint16_t)((unsigned char)out[0] | (unsigned char)out[1] << 8);
				}
			}
			iconv_close(cd);
		}
	}
	pthread_mutex_unlock(&tab_lock);
	return slot >= 0 && tabs[slot].ok ? tabs[slot].map : NULL;
}

int w32_sbcs_byte(unsigned cp, uint32_t c)
{
	const uint16_t *t = w32_sbcs_table(cp);
	char name[32], in[4], out[8], *pi = in, *po = out;
	size_t ni, no = sizeof out;
	iconv_t cd;
	int b;

	if (!t)
		return -1;
	for (b = 0; b < 256; b++)
		if (t[b] == c)
			return b;
	snprintf(name, sizeof name, "CP%u//TRANSLIT", cp);	/* best fit, as Windows does */
	if ((cd = iconv_open(name, "UTF-32LE")) == (iconv_t)-1)
		return -1;
	in[0] = (char)c; in[1] = (char)(c >> 8); in[2] = (char)(c >> 16); in[3] = 0;
	ni = 4;
	b = iconv(cd, &pi, &ni, &po, &no) != (size_t)-1 && po == out + 1 && out[0] != '?' ? (unsigned char)out[0] : -1;
	iconv_close(cd);
	return b;
}

/* ---- UTF-8 ---- */

uint32_t w32_utf8_next(const unsigned char **p, const unsigned char *end)
{
	const unsigned char *s = *p;
	uint32_t c = *s;
	int n = c >= 0xC2 && c < 0xE0 ? 1 : c >= 0xE0 && c < 0xF0 ? 2 : c >= 0xF0 && c < 0xF5 ? 3 : 0, i;
	const uint16_t *t;

	if (n && s + n < end) {
		c &= 0x3Fu >> n;
		for (i = 1; i <= n && (s[i] & 0xC0) == 0x80; i++)
			c = c << 6 | (s[i] & 0x3F);
		if (i > n && c >= (n == 1 ? 0x80u : n == 2 ? 0x800u : 0x10000u) && c <= 0x10FFFF && (c < 0xD800 || c > 0xDFFF)) {
			*p = s + n + 1;
			return c;
		}
	}
	*p = s + 1;
	if (*s < 0x80)
		return *s;
	t = w32_sbcs_table(w32_acp());
	return t ? t[*s] : *s;
}

int w32_utf8_put(uint32_t c, char *o)
{
	if (c < 0x80) { o[0] = (char)c; return 1; }
	if (c < 0x800) { o[0] = (char)(0xC0 | c >> 6); o[1] = (char)(0x80 | (c & 0x3F)); return 2; }
	if (c < 0x10000) {
		o[0] = (char)(0xE0 | c >> 12); o[1] = (char)(0x80 | (c >> 6 & 0x3F)); o[2] = (char)(0x80 | (c & 0x3F));
		return 3;
	}
	o[0] = (char)(0xF0 | c >> 18); o[1] = (char)(0x80 | (c >> 12 & 0x3F));
	o[2] = (char)(0x80 | (c >> 6 & 0x3F)); o[3] = (char)(0x80 | (c & 0x3F));
	return 4;
}

/* ---- CompareStringA ---- */

#define NORM_IGNORECASE 0x1
#define NORM_IGNORENONSPACE 0x2
#define NORM_IGNORESYMBOLS 0x4
#define LINGUISTIC_IGNORECASE 0x10
#define LINGUISTIC_IGNOREDIACRITIC 0x20
#define SORT_STRINGSORT 0x1000
#define ALLOWED_FLAGS (NORM_IGNORECASE | NORM_IGNORENONSPACE | NORM_IGNORESYMBOLS | LINGUISTIC_IGNORECASE \
	| LINGUISTIC_IGNOREDIACRITIC | SORT_STRINGSORT | 0x10000 | 0x20000 | 0x8000000)

/* collation element: primary (script order), secondary (accent), tertiary (case) */
typedef struct { uint32_t p; uint16_t s; uint8_t t; } ce;

/* symbol order of the Windows sort: white space, punctuation, then + < = > */
static const char punct[] = "\t\n\v\f\r !\"#$%&'()*,-./:;?@[\\]^_`{|}~+<=>";
#define P_SYM 0x100		/* other symbols: 0x100 + code point */
#define P_DIGIT 0x200000
#define P_LATIN 0x300000	/* a..z, then thorn */
#define P_OTHER 0x400000	/* letters of other scripts: by lower-case code point */

/* base letters of U+00C0..U+00FF by position & 0x1F ('*' a symbol, '#' thorn, '?' an expansion) */
static const char latin1[] = "AAAAAA?CEEEEIIIIDNOOOOO*OUUUUY#?";
/* base letters of U+0100..U+017F ('?' an expansion) */
static const char latinA[] = "AaAaAaCcCcCcCcDdDdEeEeEeEeEeGgGgGgGgHhHhIiIiIiIiIi??JjKkkLlLlLlL"
	"lLlNnNnNnnNnOoOoOo??RrRrRrSsSsSsSsTtTtTtUuUuUuUuUuUuWwYyYZzZzZzs";

static int letter(ce *o, int ch, int upper, int acc, int tert)
{
	o->p = ch == '#' ? P_LATIN + 26 : P_LATIN + (uint32_t)((ch | 0x20) - 'a');
	o->s = (uint16_t)acc;
	o->t = (uint8_t)(tert ? tert : upper);
	return 1;
}

/* elements of c into o (room for 2); 0 if c is ignored; *special set for word-sort specials */
static int elements(uint32_t c, ce *o, int *special, unsigned flags)
{
	const char *q;
	uint32_t l;

	*special = 0;
	if (c < 0x80 && ((c | 0x20) >= 'a' && (c | 0x20) <= 'z'))
		return letter(o, (int)c, c < 'a', 0, 0);
	if (c >= '0' && c <= '9') {
		o->p = P_DIGIT + (c - '0'); o->s = 0; o->t = 0;
		return 1;
	}
	if (c < 0x20 || (c >= 0x7F && c < 0xA0) || c == 0xAD)
		return 0;			/* controls and soft hyphen are ignored */
	if (c < 0x80 && (q = strchr(punct, (int)c)) != NULL) {
		if (flags & NORM_IGNORESYMBOLS)
			return 0;
		if (!(flags & SORT_STRINGSORT) && (c == '\'' || c == '-')) {
			*special = 1;		/* word sort: only a last tie-break */
			return 0;
		}
		o->p = (uint32_t)(q - punct + 1); o->s = 0; o->t = 0;
		return 1;
	}
	switch (c) {
	case 0xAA: return letter(o, 'a', 0, 0, 2);
	case 0xBA: return letter(o, 'o', 0, 0, 2);
	case 0xB9: o->p = P_DIGIT + 1; o->s = 0; o->t = 2; return 1;
	case 0xB2: case 0xB3: o->p = P_DIGIT + (c - 0xB0); o->s = 0; o->t = 2; return 1;
	case 0xDF: letter(o, 's', 0, 1, 0); return 1 + letter(o + 1, 's', 0, 0, 0);
	case 0xFF: return letter(o, 'y', 0, 0x1D, 0);
	case 0x192: return letter(o, 'f', 0, 0x60, 0);
	case 0xC6: case 0xE6: letter(o, 'a', c == 0xC6, 1, 0); return 1 + letter(o + 1, 'e', c == 0xC6, 0, 0);
	case 0x132: case 0x133: letter(o, 'i', c == 0x132, 1, 0); return 1 + letter(o + 1, 'j', c == 0x132, 0, 0);
	case 0x152: case 0x153: letter(o, 'o', c == 0x152, 1, 0); return 1 + letter(o + 1, 'e', c == 0x152, 0, 0);
	}
	if (c >= 0xC0 && c <= 0xFF && latin1[c & 0x1F] != '*')
		return letter(o, latin1[c & 0x1F], c < 0xE0, 1 + (int)(c & 0x1F), 0);
	if (c >= 0x100 && c <= 0x17F)
		return letter(o, latinA[c - 0x100], latinA[c - 0x100] < 'a', 0x40 + (int)(c - 0x100), 0);
	if (iswalpha((wint_t)c) || c == 0xB5) {
		l = c == 0xB5 ? 0x3BC : (uint32_t)towlower((wint_t)c);
		o->p = P_OTHER + l; o->s = 0; o->t = (uint8_t)(l != c ? (c == 0xB5 ? 2 : 1) : 0);
		return 1;
	}
	if (flags & NORM_IGNORESYMBOLS)
		return 0;
	o->p = P_SYM + c; o->s = 0; o->t = 0;
	return 1;
}

/* the elements of a string, and the word-sort specials (position << 21 | char) after them */
static ce *key(const unsigned char *s, int n, unsigned flags, int *count, uint32_t **spec, int *nspec)
{
	const unsigned char *end = s + n;
	ce *k = malloc(sizeof(ce) * (2 * (size_t)n + 1));
	uint32_t *sp = malloc(sizeof(uint32_t) * ((size_t)n + 1)), c;
	int m = 0, ns = 0, special;

	if (!k || !sp) {
		free(k);
		free(sp);
		return NULL;
	}
	while (s < end) {
		c = w32_utf8_next(&s, end);
		m += elements(c, k + m, &special, flags);
		if (special)
			sp[ns++] = (uint32_t)m << 21 | c;
	}
	*count = m;
	*spec = sp;
	*nspec = ns;
	return k;
}

static int cmp_level(const ce *a, int na, const ce *b, int nb, int level)
{
	int i;

	for (i = 0; i < na && i < nb; i++) {
		uint32_t x = level == 0 ? a[i].p : level == 1 ? a[i].s : a[i].t;
		uint32_t y = level == 0 ? b[i].p : level == 1 ? b[i].s : b[i].t;
		if (x != y)
			return x < y ? -1 : 1;
	}
	return na == nb ? 0 : na < nb ? -1 : 1;
}

API int CompareStringA(DWORD lcid, DWORD flags, const char *s1, int n1, const char *s2, int n2)
{
	ce *k1, *k2;
	uint32_t *sp1 = NULL, *sp2 = NULL;
	int m1 = 0, m2 = 0, ns1 = 0, ns2 = 0, r = 0, i;

	(void)lcid;
	if (flags & ~(DWORD)ALLOWED_FLAGS)
		return w32_fail(ERROR_INVALID_FLAGS);
	if (!s1 || !s2)
		return w32_fail(ERROR_INVALID_PARAMETER);
	if (n1 < 0)
		n1 = (int)strlen(s1);
	if (n2 < 0)
		n2 = (int)strlen(s2);
	k1 = key((const unsigned char *)s1, n1, flags, &m1, &sp1, &ns1);
	k2 = key((const unsigned char *)s2, n2, flags, &m2, &sp2, &ns2);
	if (!k1 || !k2) {
		free(k1); free(k2); free(sp1); free(sp2);
		return w32_fail(ERROR_NOT_ENOUGH_MEMORY);
	}
	r = cmp_level(k1, m1, k2, m2, 0);
	if (!r && !(flags & (NORM_IGNORENONSPACE | LINGUISTIC_IGNOREDIACRITIC)))
		r = cmp_level(k1, m1, k2, m2, 1);
	if (!r && !(flags & (NORM_IGNORECASE | LINGUISTIC_IGNORECASE)))
		r = cmp_level(k1, m1, k2, m2, 2);
	for (i = 0; !r && i < ns1 && i < ns2; i++)	/* word sort: the apostrophes and hyphens */
		if (sp1[i] != sp2[i])
			r = sp1[i] < sp2[i] ? 1 : -1;	/* an earlier special sorts later */
	if (!r && ns1 != ns2)
		r = ns1 < ns2 ? -1 : 1;
	free(k1); free(k2); free(sp1); free(sp2);
	errno = 0;
	return r + 2;				/* CSTR_LESS_THAN 1, CSTR_EQUAL 2, CSTR_GREATER_THAN 3 */
}
