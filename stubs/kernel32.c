/*
 * Stand-in for kernel32.dll on Linux: only QueryPerformanceCounter and
 * QueryPerformanceFrequency, which NotificationRouter's NativeUtils call.
 * The counter is CLOCK_MONOTONIC in nanoseconds, so the frequency is
 * 1,000,000,000 counts per second. Both return success (nonzero).
 * Built with gcc and loaded into Mono with LD_PRELOAD (see README.md).
 */
#include <stdint.h>
#include <time.h>

int QueryPerformanceCounter(int64_t *lpPerformanceCount)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    *lpPerformanceCount = (int64_t)ts.tv_sec * 1000000000 + ts.tv_nsec;
    return 1;
}

int QueryPerformanceFrequency(int64_t *lpFrequency)
{
    *lpFrequency = 1000000000;
    return 1;
}
