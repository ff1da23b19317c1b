/*
 * win32.h - shared declarations of the Windows API stand-in, a small working replacement
 * written for this project for the kernel32/user32/gdi32/oleaut32 entry points the runtime
 * imports. Built with gcc into libwin32stub.so; Mono reaches it through the dllmap in
 * App.config (BrateRa.exe.config).
 *
 * Mono on Linux reads errno as the "last Win32 error" after an import declared with
 * SetLastError=true, so every entry point leaves the Windows error code in errno.
 * CharSet.Auto strings and StringBuilders arrive as UTF-8 char*, CharSet.Unicode as UTF-16.
 */
#ifndef WIN32STUB_H
#define WIN32STUB_H

#define _GNU_SOURCE
#include <stdint.h>
#include <stddef.h>
#include <errno.h>

#define API __attribute__((visibility("default")))

typedef int BOOL;
typedef uint32_t DWORD;
typedef uint16_t WORD;
typedef uint16_t WCHAR;
typedef void *HANDLE;

#define INVALID_HANDLE ((HANDLE)(intptr_t)-1)

enum {
	ERROR_SUCCESS = 0, ERROR_FILE_NOT_FOUND = 2, ERROR_PATH_NOT_FOUND = 3,
	ERROR_TOO_MANY_OPEN_FILES = 4, ERROR_ACCESS_DENIED = 5, ERROR_INVALID_HANDLE = 6,
	ERROR_NOT_ENOUGH_MEMORY = 8, ERROR_GEN_FAILURE = 31, ERROR_SHARING_VIOLATION = 32,
	ERROR_LOCK_VIOLATION = 33, ERROR_FILE_EXISTS = 80, ERROR_INVALID_PARAMETER = 87,
	ERROR_DISK_FULL = 112, ERROR_MOD_NOT_FOUND = 126, ERROR_NEGATIVE_SEEK = 131,
	ERROR_NOT_LOCKED = 158, ERROR_ALREADY_EXISTS = 183, ERROR_FILENAME_EXCED_RANGE = 206,
	ERROR_INVALID_FLAGS = 1004, ERROR_RESOURCE_DATA_NOT_FOUND = 1812,
	ERROR_RESOURCE_TYPE_NOT_FOUND = 1813, ERROR_RESOURCE_NAME_NOT_FOUND = 1814
};

/* sets the last error and returns 0 (FALSE / NULL) */
static inline int w32_fail(int code) { errno = code; return 0; }
/* the Windows error code for an errno value */
int w32_from_errno(int e);

/* code pages: the ANSI and OEM code pages of the locale, and byte -> Unicode tables */
unsigned w32_acp(void);
unsigned w32_oemcp(void);
const uint16_t *w32_sbcs_table(unsigned cp);	/* NULL unless cp is a single-byte code page */
int w32_sbcs_byte(unsigned cp, uint32_t c);	/* Unicode -> byte of cp (best fit), -1 if none */

/* next code point of a UTF-8 run; a byte that starts no valid sequence is read in the ANSI code page */
uint32_t w32_utf8_next(const unsigned char **p, const unsigned char *end);
/* UTF-8 of c into out (4 bytes room), returns the byte count */
int w32_utf8_put(uint32_t c, char *out);

/* the file mapped at base address b in this process (offset 0), into path; 0 if none */
int w32_module_path(const void *b, char *path, size_t size);

#endif
