/*
 * kernel32.c - a small working stand-in for the kernel32 entry points the runtime imports,
 * written for this project: files (handles are the file descriptor itself, the same value
 * Mono's FileStream hands out, so WFileStream can pass its handle here), byte-range locks
 * (open-file-description fcntl locks, which conflict between handles as Windows locks do),
 * FILETIME conversions through the C library, GlobalAlloc memory, system and memory queries,
 * module handles and the debug output. Code pages and CompareStringA are in nls.c.
 */
#include "win32.h"
#include <fcntl.h>
#include <unistd.h>
#include <string.h>
#include <strings.h>
#include <stdio.h>
#include <stdlib.h>
#include <time.h>
#include <sched.h>
#include <pthread.h>
#include <sys/stat.h>
#if defined(__x86_64__) || defined(__i386__)
#include <cpuid.h>
#endif

int w32_from_errno(int e)
{
	switch (e) {
	case 0: return ERROR_SUCCESS;
	case ENOENT: return ERROR_FILE_NOT_FOUND;
	case ENOTDIR: return ERROR_PATH_NOT_FOUND;
	case EMFILE: case ENFILE: return ERROR_TOO_MANY_OPEN_FILES;
	case EACCES: case EPERM: case EROFS: case EISDIR: case ETXTBSY: return ERROR_ACCESS_DENIED;
	case EBADF: return ERROR_INVALID_HANDLE;
	case ENOMEM: return ERROR_NOT_ENOUGH_MEMORY;
	case EEXIST: return ERROR_FILE_EXISTS;
	case ENOSPC: case EDQUOT: case EFBIG: return ERROR_DISK_FULL;
	case ENAMETOOLONG: return ERROR_FILENAME_EXCED_RANGE;
	case EAGAIN: return ERROR_LOCK_VIOLATION;
	case EINVAL: case ESPIPE: return ERROR_INVALID_PARAMETER;
	default: return ERROR_GEN_FAILURE;
	}
}

/* ---- files ---- */

static int fd_of(HANDLE h)
{
	intptr_t v = (intptr_t)h;
	return v > 0 && v <= 0x7fffffff && fcntl((int)v, F_GETFD) != -1 ? (int)v : -1;
}

/* error of a failed read/write/truncate on a valid descriptor: EBADF there means wrong access */
static int io_fail(int fd)
{
	return w32_fail(errno == EBADF && fcntl(fd, F_GETFD) != -1 ? ERROR_ACCESS_DENIED : w32_from_errno(errno));
}

API HANDLE CreateFileW(const char *name, DWORD access, DWORD share, void *sa, DWORD disp, DWORD flags, HANDLE tmpl)
{
	int o = O_CLOEXEC, fd, e, existed = 0, rd, wr;
	struct stat st;

	(void)share; (void)sa; (void)tmpl;	/* sharing is not enforced */
	if (!name || !*name) {
		errno = ERROR_PATH_NOT_FOUND;
		return INVALID_HANDLE;
	}
	rd = (access & 0x90000001u) != 0;	/* GENERIC_READ, GENERIC_ALL, FILE_READ_DATA */
	wr = (access & 0x50000006u) != 0;	/* GENERIC_WRITE, GENERIC_ALL, FILE_WRITE/APPEND_DATA */
	o |= rd && wr ? O_RDWR : wr ? O_WRONLY : O_RDONLY;
	switch (disp) {
	case 1: o |= O_CREAT | O_EXCL; break;	/* CREATE_NEW */
	case 2: o |= O_CREAT | O_TRUNC; break;	/* CREATE_ALWAYS */
	case 3: break;				/* OPEN_EXISTING */
	case 4: o |= O_CREAT; break;		/* OPEN_ALWAYS */
	case 5: o |= O_TRUNC; break;		/* TRUNCATE_EXISTING */
	default:
		errno = ERROR_INVALID_PARAMETER;
		return INVALID_HANDLE;
	}
	if (flags & 0x80000000u)		/* FILE_FLAG_WRITE_THROUGH */
		o |= O_DSYNC;
	if (disp == 2 || disp == 4)
		existed = stat(name, &st) == 0;
	fd = open(name, o, (flags & 1) ? 0444 : 0666);	/* FILE_ATTRIBUTE_READONLY */
	if (fd < 0) {
		e = w32_from_errno(errno);
		if (e == ERROR_FILE_NOT_FOUND) {	/* a missing folder is "path not found" */
			char dir[4096];
			const char *sl = strrchr(name, '/');
			size_t n = sl ? (size_t)(sl - name) : 0;
			if (n && n < sizeof dir) {
				memcpy(dir, name, n);
				dir[n] = 0;
				if (stat(dir, &st) != 0)
					e = ERROR_PATH_NOT_FOUND;
			}
		}
		errno = e;
		return INVALID_HANDLE;
	}
	if (fstat(fd, &st) == 0 && S_ISDIR(st.st_mode)) {
		close(fd);
		errno = ERROR_ACCESS_DENIED;
		return INVALID_HANDLE;
	}
	if (fd == 0) {				/* 0 would read as a NULL handle */
		fd = fcntl(0, F_DUPFD_CLOEXEC, 3);
		close(0);
	}
	errno = existed ? ERROR_ALREADY_EXISTS : ERROR_SUCCESS;
	return (HANDLE)(intptr_t)fd;
}

API BOOL CloseHandle(HANDLE h)
{
	int fd;

	if (h == INVALID_HANDLE)		/* the current-process pseudo handle */
		return errno = 0, 1;
	if ((fd = fd_of(h)) < 0 || close(fd) != 0)
		return w32_fail(ERROR_INVALID_HANDLE);
	return errno = 0, 1;
}

API BOOL ReadFile(HANDLE h, void *buf, DWORD n, DWORD *got, void *ovl)
{
	int fd = fd_of(h);
	ssize_t r;

	(void)ovl;
	if (got)
		*got = 0;
	if (fd < 0)
		return w32_fail(ERROR_INVALID_HANDLE);
	while ((r = read(fd, buf, n)) < 0 && errno == EINTR)
		;
	if (r < 0)
		return io_fail(fd);
	if (got)
		*got = (DWORD)r;
	return errno = 0, 1;
}

API BOOL WriteFile(HANDLE h, const void *buf, DWORD n, DWORD *put, void *ovl)
{
	int fd = fd_of(h);
	DWORD done = 0;
	ssize_t r;

	(void)ovl;
	if (put)
		*put = 0;
	if (fd < 0)
		return w32_fail(ERROR_INVALID_HANDLE);
	while (done < n) {
		r = write(fd, (const char *)buf + done, n - done);
		if (r < 0 && errno == EINTR)
			continue;
		if (r <= 0) {
			if (put)
				*put = done;
			if (r == 0)
				errno = ENOSPC;
			return io_fail(fd);
		}
		done += (DWORD)r;
	}
	if (put)
		*put = done;
	return errno = 0, 1;
}

API DWORD SetFilePointer(HANDLE h, int32_t lo, int32_t *hi, DWORD method)
{
	int fd = fd_of(h);
	int64_t dist = hi ? (int64_t)(((uint64_t)(uint32_t)*hi << 32) | (uint32_t)lo) : lo, base = 0;
	struct stat st;

	if (fd < 0)
		return w32_fail(ERROR_INVALID_HANDLE), 0xFFFFFFFFu;
	if (method == 1)
		base = lseek(fd, 0, SEEK_CUR);
	else if (method == 2)
		base = fstat(fd, &st) == 0 ? st.st_size : -1;
	else if (method != 0)
		return w32_fail(ERROR_INVALID_PARAMETER), 0xFFFFFFFFu;
	if (base < 0)
		return w32_fail(w32_from_errno(errno)), 0xFFFFFFFFu;
	base += dist;
	if (base < 0)
		return w32_fail(ERROR_NEGATIVE_SEEK), 0xFFFFFFFFu;
	if (!hi && base > 0xFFFFFFFEll)
		return w32_fail(ERROR_INVALID_PARAMETER), 0xFFFFFFFFu;
	if (lseek(fd, base, SEEK_SET) < 0)
		return w32_fail(w32_from_errno(errno)), 0xFFFFFFFFu;
	if (hi)
		*hi = (int32_t)(base >> 32);
	errno = 0;
	return (DWORD)base;
}

API DWORD GetFileSize(HANDLE h, DWORD *hi)
{
	int fd = fd_of(h);
	struct stat st;

	if (fd < 0 || fstat(fd, &st) != 0)
		return w32_fail(ERROR_INVALID_HANDLE), 0xFFFFFFFFu;
	if (hi)
		*hi = (DWORD)((uint64_t)st.st_size >> 32);
	errno = 0;
	return (DWORD)st.st_size;
}

API BOOL SetEndOfFile(HANDLE h)
{
	int fd = fd_of(h);
	off_t pos;

	if (fd < 0)
		return w32_fail(ERROR_INVALID_HANDLE);
	if ((pos = lseek(fd, 0, SEEK_CUR)) < 0 || ftruncate(fd, pos) != 0)
		return io_fail(fd);
	return errno = 0, 1;
}

API BOOL FlushFileBuffers(HANDLE h)
{
	int fd = fd_of(h);

	if (fd < 0)
		return w32_fail(ERROR_INVALID_HANDLE);
	if (fsync(fd) != 0 && errno != EINVAL)	/* EINVAL: a pipe or terminal, nothing to flush */
		return io_fail(fd);
	return errno = 0, 1;
}

/* Windows locks are exclusive; a read-only descriptor can only take a shared fcntl lock */
static BOOL range_lock(HANDLE h, DWORD offlo, DWORD offhi, DWORD lenlo, DWORD lenhi, int unlock)
{
	int fd = fd_of(h);
	uint64_t off = (uint64_t)offhi << 32 | offlo, len = (uint64_t)lenhi << 32 | lenlo;
	struct flock fl;

	if (fd < 0)
		return w32_fail(ERROR_INVALID_HANDLE);
	if (len == 0)
		return errno = 0, 1;
	if (off > INT64_MAX)
		return w32_fail(ERROR_INVALID_PARAMETER);
	if (len > INT64_MAX - off)
		len = INT64_MAX - off;
	memset(&fl, 0, sizeof fl);
	fl.l_type = unlock ? F_UNLCK : (fcntl(fd, F_GETFL) & O_ACCMODE) == O_RDONLY ? F_RDLCK : F_WRLCK;
	fl.l_whence = SEEK_SET;
	fl.l_start = (off_t)off;
	fl.l_len = (off_t)len;
	if (fcntl(fd, F_OFD_SETLK, &fl) != 0)
		return w32_fail(errno == EAGAIN || errno == EACCES ? ERROR_LOCK_VIOLATION : w32_from_errno(errno));
	return errno = 0, 1;
}

API BOOL LockFile(HANDLE h, DWORD offlo, DWORD offhi, DWORD lenlo, DWORD lenhi)
{
	return range_lock(h, offlo, offhi, lenlo, lenhi, 0);
}

API BOOL UnlockFile(HANDLE h, DWORD offlo, DWORD offhi, DWORD lenlo, DWORD lenhi)
{
	return range_lock(h, offlo, offhi, lenlo, lenhi, 1);
}

/* ---- FILETIME: 100 ns ticks since 1601-01-01 ---- */

typedef struct { DWORD lo, hi; } FILETIME;
#define EPOCH_DIFF 11644473600ll

static int64_t ft_get(const FILETIME *f) { return (int64_t)((uint64_t)f->hi << 32 | f->lo); }
static void ft_set(FILETIME *f, int64_t v) { f->lo = (DWORD)v; f->hi = (DWORD)((uint64_t)v >> 32); }

/* offset of local time from UTC now, in seconds; Windows uses the current bias for these */
static long local_bias(void)
{
	time_t t = time(NULL);
	struct tm tm;

	localtime_r(&t, &tm);
	return tm.tm_gmtoff;
}

API BOOL FileTimeToLocalFileTime(const FILETIME *ft, FILETIME *lft)
{
	if (!ft || !lft)
		return w32_fail(ERROR_INVALID_PARAMETER);
	ft_set(lft, ft_get(ft) + local_bias() * 10000000ll);
	return errno = 0, 1;
}

API BOOL LocalFileTimeToFileTime(const FILETIME *lft, FILETIME *ft)
{
	if (!ft || !lft)
		return w32_fail(ERROR_INVALID_PARAMETER);
	ft_set(ft, ft_get(lft) - local_bias() * 10000000ll);
	return errno = 0, 1;
}

API BOOL FileTimeToDosDateTime(const FILETIME *ft, WORD *date, WORD *tim)
{
	time_t t;
	struct tm tm;

	if (!ft || !date || !tim)
		return w32_fail(ERROR_INVALID_PARAMETER);
	t = (time_t)(ft_get(ft) / 10000000 - EPOCH_DIFF);
	if (!gmtime_r(&t, &tm) || tm.tm_year < 80 || tm.tm_year > 207)
		return w32_fail(ERROR_INVALID_PARAMETER);
	*date = (WORD)((tm.tm_year - 80) << 9 | (tm.tm_mon + 1) << 5 | tm.tm_mday);
	*tim = (WORD)(tm.tm_hour << 11 | tm.tm_min << 5 | tm.tm_sec / 2);
	return errno = 0, 1;
}

API BOOL DosDateTimeToFileTime(WORD date, WORD tim, FILETIME *ft)
{
	struct tm tm;
	int mon = date >> 5 & 15, day = date & 31, hour = tim >> 11, min = tim >> 5 & 63, sec = (tim & 31) * 2;

	if (!ft || mon < 1 || mon > 12 || day < 1 || hour > 23 || min > 59 || sec > 59)
		return w32_fail(ERROR_INVALID_PARAMETER);
	memset(&tm, 0, sizeof tm);
	tm.tm_year = (date >> 9) + 80;
	tm.tm_mon = mon - 1;
	tm.tm_mday = day;
	tm.tm_hour = hour;
	tm.tm_min = min;
	tm.tm_sec = sec;
	ft_set(ft, ((int64_t)timegm(&tm) + EPOCH_DIFF) * 10000000);
	return errno = 0, 1;
}

/* creation time has no settable counterpart here; a NULL or zero time leaves that time alone */
API BOOL SetFileTime(HANDLE h, const FILETIME *created, const FILETIME *accessed, const FILETIME *written)
{
	int fd = fd_of(h), i;
	const FILETIME *in[2] = { accessed, written };
	struct timespec ts[2];

	(void)created;
	if (fd < 0)
		return w32_fail(ERROR_INVALID_HANDLE);
	for (i = 0; i < 2; i++) {
		int64_t v = in[i] ? ft_get(in[i]) : 0;
		ts[i].tv_sec = v > 0 ? (time_t)(v / 10000000 - EPOCH_DIFF) : 0;
		ts[i].tv_nsec = v > 0 ? (long)(v % 10000000) * 100 : UTIME_OMIT;
	}
	if (futimens(fd, ts) != 0)
		return w32_fail(w32_from_errno(errno));
	return errno = 0, 1;
}

/* ---- GlobalAlloc memory: a fixed block is the pointer itself, a moveable one a handle ---- */

typedef struct gblock { struct gblock *next; void *data; int locks; } gblock;
static gblock *gblocks;
static pthread_mutex_t glock = PTHREAD_MUTEX_INITIALIZER;

static gblock *gfind(void *h)
{
	gblock *b;

	for (b = gblocks; b && b != h; b = b->next)
		;
	return b;
}

API void *GlobalAlloc(DWORD flags, DWORD size)
{
	void *p = flags & 0x40 ? calloc(1, size ? size : 1) : malloc(size ? size : 1);	/* GMEM_ZEROINIT */
	gblock *b;

	if (!p)
		return (void *)(intptr_t)w32_fail(ERROR_NOT_ENOUGH_MEMORY);
	errno = 0;
	if (!(flags & 2))			/* GMEM_FIXED */
		return p;
	if (!(b = calloc(1, sizeof *b))) {
		free(p);
		return (void *)(intptr_t)w32_fail(ERROR_NOT_ENOUGH_MEMORY);
	}
	b->data = p;
	pthread_mutex_lock(&glock);
	b->next = gblocks;
	gblocks = b;
	pthread_mutex_unlock(&glock);
	return b;
}

API void *GlobalLock(void *h)
{
	gblock *b;
	void *p = h;

	pthread_mutex_lock(&glock);
	if ((b = gfind(h)) != NULL) {
		b->locks++;
		p = b->data;
	}
	pthread_mutex_unlock(&glock);
	errno = h ? 0 : ERROR_INVALID_HANDLE;
	return p;
}

API BOOL GlobalUnlock(void *h)
{
	gblock *b;
	int left = -1;

	pthread_mutex_lock(&glock);
	if ((b = gfind(h)) != NULL && b->locks > 0)
		left = --b->locks;
	pthread_mutex_unlock(&glock);
	if (left < 0)				/* fixed blocks and unlocked ones */
		return w32_fail(ERROR_NOT_LOCKED);
	return errno = 0, left > 0;
}

API void *GlobalReAlloc(void *h, DWORD size, DWORD flags)
{
	gblock *b;
	void *p = NULL;

	if (flags & 0x80)			/* GMEM_MODIFY: flags only */
		return errno = 0, h;
	pthread_mutex_lock(&glock);
	if ((b = gfind(h)) != NULL || (flags & 2))	/* a fixed block moves only with GMEM_MOVEABLE */
		p = realloc(b ? b->data : h, size ? size : 1);
	if (p && b)
		b->data = p;
	pthread_mutex_unlock(&glock);
	if (!p)
		return (void *)(intptr_t)w32_fail(ERROR_NOT_ENOUGH_MEMORY);
	errno = 0;
	return b ? (void *)b : p;
}

API void *GlobalFree(void *h)
{
	gblock **pp, *b = NULL;

	pthread_mutex_lock(&glock);
	for (pp = &gblocks; *pp; pp = &(*pp)->next)
		if (*pp == h) {
			b = *pp;
			*pp = b->next;
			break;
		}
	pthread_mutex_unlock(&glock);
	if (b) {
		free(b->data);
		free(b);
	} else
		free(h);
	errno = 0;
	return NULL;
}

/* ---- process, system and memory queries ---- */

API HANDLE GetCurrentProcess(void)
{
	return errno = 0, INVALID_HANDLE;	/* the pseudo handle, as on Windows */
}

typedef struct {
	WORD arch, reserved;
	DWORD pagesize;
	void *minaddr, *maxaddr;
	uintptr_t mask;
	DWORD ncpu, cputype, granularity;
	WORD level, revision;
} SYSTEM_INFO;

API void GetSystemInfo(SYSTEM_INFO *si)
{
	cpu_set_t set;
	int i;

	memset(si, 0, sizeof *si);
	si->pagesize = si->granularity = (DWORD)sysconf(_SC_PAGESIZE);
	si->minaddr = (void *)(uintptr_t)si->pagesize;
	si->maxaddr = (void *)(uintptr_t)(sizeof(void *) == 8 ? 0x7FFFFFFFEFFFull : 0xBFFFEFFFu);
	if (sched_getaffinity(0, sizeof set, &set) == 0)
		for (i = 0; i < (int)(8 * sizeof si->mask); i++)
			if (CPU_ISSET(i, &set))
				si->mask |= (uintptr_t)1 << i;
	si->ncpu = (DWORD)sysconf(_SC_NPROCESSORS_ONLN);
#if defined(__x86_64__) || defined(__i386__)
	unsigned a, b, c, d, fam, model;
	si->arch = sizeof(void *) == 8 ? 9 : 0;	/* PROCESSOR_ARCHITECTURE_AMD64 / _INTEL */
	si->cputype = sizeof(void *) == 8 ? 8664 : 586;
	if (__get_cpuid(1, &a, &b, &c, &d)) {	/* family, model and stepping as Windows reports them */
		fam = a >> 8 & 15;
		model = a >> 4 & 15;
		if (fam == 15)
			fam += a >> 20 & 255;
		if (fam == 6 || fam >= 15)
			model |= a >> 12 & 0xF0;
		si->level = (WORD)fam;
		si->revision = (WORD)(model << 8 | (a & 15));
	}
#elif defined(__aarch64__)
	si->arch = 12;				/* PROCESSOR_ARCHITECTURE_ARM64 */
#endif
	errno = 0;
}

typedef struct {
	void *base, *allocbase;
	DWORD allocprotect;
	size_t size;
	DWORD state, protect, type;
} MEMORY_BASIC_INFORMATION;

/* walks /proc/self/maps for the region holding addr */
API size_t VirtualQueryEx(HANDLE proc, const void *addr, MEMORY_BASIC_INFORMATION *mi, size_t len)
{
	uintptr_t a = (uintptr_t)addr & ~(uintptr_t)(sysconf(_SC_PAGESIZE) - 1), lo, hi;
	char line[512], perm[8], path[400];
	unsigned long long off;
	FILE *f;

	if (proc != INVALID_HANDLE)
		return w32_fail(ERROR_INVALID_HANDLE);
	if (!mi || len < sizeof *mi)
		return w32_fail(ERROR_BAD_LENGTH);
	if (!(f = fopen("/proc/self/maps", "r")))
		return w32_fail(w32_from_errno(errno));
	memset(mi, 0, sizeof *mi);
	mi->base = (void *)a;
	mi->state = 0x10000;			/* MEM_FREE until a mapping holds a */
	mi->protect = 1;			/* PAGE_NOACCESS */
	mi->size = (size_t)0 - a;
	while (fgets(line, sizeof line, f)) {
		path[0] = 0;
		if (sscanf(line, "%lx-%lx %7s %llx %*s %*s %399s", &lo, &hi, perm, &off, path) < 4)
			continue;
		if (a < lo) {			/* a falls in the gap before this mapping */
			mi->size = lo - a;
			break;
		}
		if (a >= hi)
			continue;
		int r = perm[0] == 'r', w = perm[1] == 'w', x = perm[2] == 'x';
		mi->allocbase = (void *)lo;
		mi->size = hi - a;
		mi->state = r || w || x ? 0x1000 : 0x2000;	/* MEM_COMMIT, MEM_RESERVE */
		mi->protect = x ? (w ? 0x40 : r ? 0x20 : 0x10) : w ? 4 : r ? 2 : 1;
		mi->allocprotect = mi->protect;
		mi->type = path[0] == '/' ? (x || strstr(path, ".so") ? 0x1000000 : 0x40000) : 0x20000;
		break;
	}
	fclose(f);
	errno = 0;
	return sizeof *mi;
}

/* ---- modules: a module handle is the address its file is mapped at, as Mono maps assemblies ---- */

static const char *base_name(const char *p)
{
	const char *s = strrchr(p, '/'), *b = strrchr(p, '\\');
	if (b > s)
		s = b;
	return s ? s + 1 : p;
}

/* the lowest mapping at file offset 0 of a file whose base name is name (or whose start is b) */
static uintptr_t find_module(const char *name, const void *b, char *out, size_t size)
{
	char line[4200], path[4096];
	unsigned long lo;
	unsigned long long off;
	uintptr_t found = 0;
	FILE *f = fopen("/proc/self/maps", "r");

	if (!f)
		return 0;
	while (!found && fgets(line, sizeof line, f)) {
		path[0] = 0;
		if (sscanf(line, "%lx-%*x %*s %llx %*s %*s %4095[^\n]", &lo, &off, path) < 3 || off || path[0] != '/')
			continue;
		if (name ? strcasecmp(base_name(path), name) == 0 : (uintptr_t)b == lo) {
			found = lo;
			if (out)
				snprintf(out, size, "%s", path);
		}
	}
	fclose(f);
	return found;
}

int w32_module_path(const void *b, char *path, size_t size)
{
	return b && find_module(NULL, b, path, size) != 0;
}

/* without a name: the program's own .exe, the first such argument on the command line */
API HANDLE GetModuleHandleW(const char *name)
{
	char buf[4096], arg[4096];
	uintptr_t m = 0;
	size_t n;
	FILE *f;

	if (!name) {
		if ((f = fopen("/proc/self/cmdline", "r")) != NULL) {
			n = fread(buf, 1, sizeof buf - 1, f);
			fclose(f);
			buf[n] = 0;
			for (char *p = buf; p < buf + n && !m; p += strlen(p) + 1)
				if (strlen(p) > 4 && strcasecmp(p + strlen(p) - 4, ".exe") == 0)
					m = find_module(base_name(p), NULL, NULL, 0);
		}
	} else {
		snprintf(arg, sizeof arg, "%s", base_name(name));
		n = strlen(arg);
		if (n && arg[n - 1] == '.')	/* a trailing dot means "no extension" */
			arg[n - 1] = 0;
		else if (!strchr(arg, '.') && n + 4 < sizeof arg)
			strcat(arg, ".dll");
		m = find_module(arg, NULL, NULL, 0);
	}
	errno = m ? 0 : ERROR_MOD_NOT_FOUND;
	return (HANDLE)m;
}

/* ---- debug output: with no debugger to receive it, it goes to standard error ---- */

static void debug_out(const char *s)
{
	size_t n = s ? strlen(s) : 0;

	while (n) {
		ssize_t r = write(2, s, n);
		if (r <= 0)
			break;
		s += r;
		n -= (size_t)r;
	}
	errno = 0;
}

API void OutputDebugStringA(const char *s) { debug_out(s); }
API void OutputDebugStringW(const char *s) { debug_out(s); }
