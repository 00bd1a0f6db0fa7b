/* Stand-in for a serial adapter's modem-control lines, for a pseudo-terminal that has none:
   an LD_PRELOAD library whose ioctl calls the real one and, where TIOCMBIS, TIOCMBIC, TIOCMSET
   or TIOCMGET fail, answers as if they succeeded (TIOCMGET with no line set). Without it
   Send_Load's RtsEnable makes Mono's SerialPort.Open throw on the gateway stand-in's port. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list args;
    void *arg;
    int result;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, arg);
    if (result == -1 && (request == TIOCMBIS || request == TIOCMBIC || request == TIOCMSET || request == TIOCMGET))
    {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return result;
}
