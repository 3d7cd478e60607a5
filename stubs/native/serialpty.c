/* Stand-in for the modem-control lines of a Windows COM port on the stand-in serial devices, which
 * are pseudo-terminals: Mono's SerialPort sets DTR and RTS when it opens a port (TIOCMSET), and this
 * kernel answers that ioctl on a pty with ENOTTY, so the port would not open. Preloaded
 * (LD_PRELOAD) by stubs/run and the tests, it lets those calls succeed on a pty (lines always up)
 * and passes every other ioctl through. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real)
        real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int result = real(fd, request, arg);
    if (result == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        struct stat st;
        /* Unix98 pty slaves have majors 136-143. */
        if (fstat(fd, &st) == 0 && S_ISCHR(st.st_mode) && major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143) {
            if (request == TIOCMGET)
                *(int *)arg = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CAR;
            return 0;
        }
    }
    return result;
}
