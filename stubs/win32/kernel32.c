/*
 * kernel32.c - a small working stand-in for the kernel32 entry points the runtime imports,
 * written for this project: files (handles are the file descriptor itself, the same value
 * Mono's FileStream hands out, so WFileStream can pass its handle here) with Windows share
 * modes, byte-range locks
 * (open-file-description fcntl locks, which conflict between handles as Windows locks do),
 * GlobalAlloc memory, module handles and the debug output. Code pages and CompareStringA
 * are in nls.c.
 */
#include "win32.h"
#include <fcntl.h>
#include <unistd.h>
#include <string.h>
#include <strings.h>
#include <stdio.h>
#include <stdlib.h>
#include <pthread.h>
#include <sys/stat.h>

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

/* the handles CreateFileW opened: their file, their access and what their share mode lets others do */
typedef struct opened { struct opened *next; int fd, rd, wr; DWORD share; dev_t dev; ino_t ino; } opened;
static opened *opens;
static pthread_mutex_t olock = PTHREAD_MUTEX_INITIALIZER;

/* an open of st clashes if a handle on it denies the access asked for, or has access the share mode denies */
static int share_clash(const struct stat *st, int rd, int wr, DWORD share)
{
	opened *p;
	int clash = 0;

	pthread_mutex_lock(&olock);
	for (p = opens; p && !clash; p = p->next)
		clash = p->dev == st->st_dev && p->ino == st->st_ino && ((rd && !(p->share & 1)) || (wr && !(p->share & 2))
			|| (p->rd && !(share & 1)) || (p->wr && !(share & 2)));	/* FILE_SHARE_READ, FILE_SHARE_WRITE */
	pthread_mutex_unlock(&olock);
	return clash;
}

static void share_drop(int fd)
{
	opened **pp, *p;

	pthread_mutex_lock(&olock);
	for (pp = &opens; *pp && (*pp)->fd != fd; pp = &(*pp)->next)
		;
	if ((p = *pp) != NULL)
		*pp = p->next;
	pthread_mutex_unlock(&olock);
	free(p);
}

API HANDLE CreateFileW(const char *name, DWORD access, DWORD share, void *sa, DWORD disp, DWORD flags, HANDLE tmpl)
{
	int o = O_CLOEXEC, fd, e, existed = 0, rd, wr;
	struct stat st;
	opened *p;

	(void)sa; (void)tmpl;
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
	if (stat(name, &st) == 0) {
		existed = disp == 2 || disp == 4;
		if (share_clash(&st, rd, wr, share)) {
			errno = ERROR_SHARING_VIOLATION;
			return INVALID_HANDLE;
		}
	}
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
	if (!(p = malloc(sizeof *p))) {
		close(fd);
		errno = ERROR_NOT_ENOUGH_MEMORY;
		return INVALID_HANDLE;
	}
	*p = (opened){ NULL, fd, rd, wr, share, st.st_dev, st.st_ino };
	pthread_mutex_lock(&olock);
	p->next = opens;
	opens = p;
	pthread_mutex_unlock(&olock);
	errno = existed ? ERROR_ALREADY_EXISTS : ERROR_SUCCESS;
	return (HANDLE)(intptr_t)fd;
}

API BOOL CloseHandle(HANDLE h)
{
	int fd;

	if ((fd = fd_of(h)) < 0 || (share_drop(fd), close(fd)) != 0)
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

/* the bytes are in the ANSI code page; a double-byte one has no table, and its bytes go out as they are */
API void OutputDebugStringA(const char *s)
{
	const uint16_t *t = w32_sbcs_table(w32_acp());
	char *u = s && t ? malloc(3 * strlen(s) + 1) : NULL, *o = u;
	const char *p;

	for (p = s; u && *p; p++)
		o += w32_utf8_put(t[(unsigned char)*p], o);
	if (u)
		*o = 0;
	debug_out(u ? u : s);
	free(u);
}

API void OutputDebugStringW(const char *s) { debug_out(s); }
