/* Stand-in of an Android device: its wall clock. The device loads this library first into each of its
 * processes (LD_PRELOAD); the realtime clock they read (clock_gettime, gettimeofday, time: what the app's
 * DateTime.Now and Java's System.currentTimeMillis come from) runs ahead of the host's by the milliseconds
 * written in the file named by ANDROID_DEVICE_CLOCK (the device's clock command writes it). The monotonic
 * clocks, which timers and waits use, stay as they are. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/time.h>
#include <time.h>

static int (*real_clock_gettime) (clockid_t, struct timespec *);
static volatile long long offset_ms;
static volatile long long checked_ms = -1000000;

/* The file is read again at most every 200 ms, so a move shows in every process at once. */
static void refresh (void)
{
	struct timespec now;
	real_clock_gettime (CLOCK_MONOTONIC, &now);
	long long now_ms = now.tv_sec * 1000LL + now.tv_nsec / 1000000;
	if (now_ms - checked_ms < 200)
		return;
	checked_ms = now_ms;
	const char *path = getenv ("ANDROID_DEVICE_CLOCK");
	FILE *file = path ? fopen (path, "r") : NULL;
	long long value;
	if (file == NULL)
		return;
	if (fscanf (file, "%lld", &value) == 1)
		offset_ms = value;
	fclose (file);
}

int clock_gettime (clockid_t id, struct timespec *ts)
{
	if (real_clock_gettime == NULL)
		real_clock_gettime = dlsym (RTLD_NEXT, "clock_gettime");
	int result = real_clock_gettime (id, ts);
	if (result == 0 && (id == CLOCK_REALTIME || id == CLOCK_REALTIME_COARSE)) {
		refresh ();
		long long ns = ts->tv_nsec + (offset_ms % 1000) * 1000000LL;
		ts->tv_sec += offset_ms / 1000 + ns / 1000000000LL;
		ts->tv_nsec = ns % 1000000000LL;
	}
	return result;
}

int gettimeofday (struct timeval *tv, void *tz)
{
	struct timespec ts;
	int result = clock_gettime (CLOCK_REALTIME, &ts);
	if (result == 0) {
		tv->tv_sec = ts.tv_sec;
		tv->tv_usec = ts.tv_nsec / 1000;
	}
	return result;
}

time_t time (time_t *t)
{
	struct timespec ts;
	clock_gettime (CLOCK_REALTIME, &ts);
	if (t != NULL)
		*t = ts.tv_sec;
	return ts.tv_sec;
}
