/* Stand-in for the Windows multimedia timer of winmm.dll (timeSetEvent/timeKillEvent), which
 * 079 MultimediaTimer calls: each timer is a thread that calls the callback every uDelay ms
 * (once with TIME_ONESHOT), on absolute CLOCK_MONOTONIC deadlines so the period does not drift.
 * timeKillEvent stops the thread and waits for a running callback to end (TIME_KILL_SYNCHRONOUS).
 * Mono reaches it through the dllmap in bin/Peldatro.HighResolutionSleeper.dll.config. */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <time.h>

#define TIME_PERIODIC 0x0001
#define TIMERR_NOERROR 0
#define MMSYSERR_INVALPARAM 11
#define MAX_TIMERS 64

typedef void (*timer_proc)(uint32_t id, uint32_t msg, void *user, uint32_t dw1, uint32_t dw2);

struct timer { int used; volatile int stop; uint32_t id; uint32_t delay; uint32_t flags;
               timer_proc proc; void *user; pthread_t thread; };

static struct timer timers[MAX_TIMERS];
static uint32_t next_id = 1;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static void *run(void *arg)
{
    struct timer *t = arg;
    struct timespec due;
    clock_gettime(CLOCK_MONOTONIC, &due);
    do {
        due.tv_nsec += (long)t->delay * 1000000L;
        due.tv_sec += due.tv_nsec / 1000000000L;
        due.tv_nsec %= 1000000000L;
        while (clock_nanosleep(CLOCK_MONOTONIC, TIMER_ABSTIME, &due, NULL) != 0 && !t->stop) {}
        if (t->stop) break;
        t->proc(t->id, 0, t->user, 0, 0);
    } while ((t->flags & TIME_PERIODIC) && !t->stop);
    return NULL;
}

uint32_t timeSetEvent(uint32_t delay, uint32_t resolution, timer_proc proc, void *user, uint32_t flags)
{
    uint32_t id = 0;
    if (delay == 0 || proc == NULL) return 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_TIMERS; i++) {
        struct timer *t = &timers[i];
        if (t->used) continue;
        t->used = 1; t->stop = 0; t->id = next_id++; t->delay = delay; t->flags = flags;
        t->proc = proc; t->user = user;
        if (pthread_create(&t->thread, NULL, run, t) == 0) id = t->id; else t->used = 0;
        break;
    }
    pthread_mutex_unlock(&lock);
    return id;
}

uint32_t timeKillEvent(uint32_t id)
{
    struct timer *t = NULL;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_TIMERS; i++)
        if (timers[i].used && timers[i].id == id) { t = &timers[i]; t->stop = 1; }
    pthread_mutex_unlock(&lock);
    if (t == NULL) return MMSYSERR_INVALPARAM;
    /* killed from its own callback: the thread ends after it returns; its slot stays taken */
    if (pthread_equal(t->thread, pthread_self())) return pthread_detach(t->thread), TIMERR_NOERROR;
    pthread_join(t->thread, NULL);
    pthread_mutex_lock(&lock);
    t->used = 0;
    pthread_mutex_unlock(&lock);
    return TIMERR_NOERROR;
}
