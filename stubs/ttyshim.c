/* Stand-in for a serial adapter's driver under Mono, loaded with LD_PRELOAD.
   Mono 6.8's SerialPort.Open fails on a pseudo terminal with "Inappropriate ioctl for device",
   because a pty has no modem-control lines (TIOCMGET, TIOCMSET, TIOCMBIS and TIOCMBIC give
   ENOTTY). For those calls on a pty only, it answers as an adapter with no lines raised; every
   other ioctl goes to the real one.
   Closing a port on Windows ends a read that waits on it; on Linux, a poll() waiting on a pty
   goes on after another thread closes it, and MySerialPort's receive thread would never end.
   So a poll() on one pty waits in slices and, once that descriptor has been closed, answers
   POLLNVAL, which makes Mono's pending read fail. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <poll.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>

#define MAX_FDS 4096
#define SLICE_MS 100

static volatile unsigned int close_counts[MAX_FDS];

/* Linux numbers the pty slaves (/dev/pts/N) with majors 136 to 143. */
static int is_pty(int fd)
{
    struct stat st;
    return fd >= 0 && fd < MAX_FDS && fstat(fd, &st) == 0 && S_ISCHR(st.st_mode)
        && major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143;
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if ((request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)
        && is_pty(fd))
    {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    if (real_ioctl == 0)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    return real_ioctl(fd, request, arg);
}

int close(int fd)
{
    static int (*real_close)(int);
    if (is_pty(fd))
        __sync_fetch_and_add(&close_counts[fd], 1);
    if (real_close == 0)
        real_close = (int (*)(int))dlsym(RTLD_NEXT, "close");
    return real_close(fd);
}

int poll(struct pollfd *fds, nfds_t nfds, int timeout)
{
    static int (*real_poll)(struct pollfd *, nfds_t, int);
    unsigned int closes;
    int slice, result;

    if (real_poll == 0)
        real_poll = (int (*)(struct pollfd *, nfds_t, int))dlsym(RTLD_NEXT, "poll");
    if (nfds != 1 || !is_pty(fds[0].fd))
        return real_poll(fds, nfds, timeout);
    closes = close_counts[fds[0].fd];
    for (;;)
    {
        slice = (timeout < 0 || timeout > SLICE_MS) ? SLICE_MS : timeout;
        result = real_poll(fds, 1, slice);
        /* Mono's poll_serial would call again after EINTR and lose the count taken here. */
        if (result < 0 && errno == EINTR)
            continue;
        if (result != 0)
            return result;
        if (close_counts[fds[0].fd] != closes)
        {
            fds[0].revents = POLLNVAL;
            return 1;
        }
        if (timeout >= 0 && (timeout -= slice) <= 0)
            return 0;
    }
}
