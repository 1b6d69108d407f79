// Stand-in for the clock that UniRx's time-based operators read in the engine: there the system clock
// and the engine's time advance together; here frames advance game time faster than the wall clock,
// so Delay and the like compare against game time instead (on UniRx's main-thread scheduler).
using System;
using UniRx;
using UnityEngine;

namespace UnityPlayer
{
    public sealed class GameClockScheduler : IScheduler, ISchedulerPeriodic, ISchedulerQueueing
    {
        private readonly DateTimeOffset _origin = DateTimeOffset.UtcNow.AddSeconds(-Time.time);

        /// <summary>Makes it UniRx's scheduler for time-based operations.</summary>
        public static void Install() => Scheduler.DefaultSchedulers.TimeBasedOperations = new GameClockScheduler();

        public DateTimeOffset Now => _origin.AddSeconds(Time.time);

        public IDisposable Schedule(Action action) => Scheduler.MainThread.Schedule(action);

        public IDisposable Schedule(TimeSpan dueTime, Action action) => Scheduler.MainThread.Schedule(dueTime, action);

        public IDisposable SchedulePeriodic(TimeSpan period, Action action) => ((ISchedulerPeriodic)Scheduler.MainThread).SchedulePeriodic(period, action);

        public void ScheduleQueueing<T>(ICancelable cancel, T state, Action<T> action) => ((ISchedulerQueueing)Scheduler.MainThread).ScheduleQueueing(cancel, state, action);
    }
}
