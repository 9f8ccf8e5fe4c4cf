/*
 * Checks the schedule rules through ScheduleTask and ScheduleTaskSearcher. DOW counts from 0 for
 * Monday to 6 for Sunday, and larger values match any day. An interval holds from its start up to
 * but not including its end, unused tasks are skipped, and the next-task search wraps to the
 * week's first task. Sorting puts null first. The fixed Monday date lets each case be written as
 * offsets in days and hours.
 */
using System;
using System.Collections.Generic;
using Schedule;
using Xunit;

namespace Peldatro.Tests.ScheduleTasks
{
    public class ScheduleTaskTests
    {
        // 2024-01-01 is a Monday, DOW 0 in ScheduleTask terms.
        private static readonly DateTime Monday = new DateTime(2024, 1, 1);

        /// <summary>
        /// Builds a task that starts and ends on whole hours of the given day.
        /// </summary>
        private static ScheduleTask Task(int dow, int startHour, int endHour)
        {
            return new ScheduleTask(dow, TimeSpan.FromHours(startHour), TimeSpan.FromHours(endHour));
        }

        [Fact]
        public void SearcherFindsTheTaskRunningNowAndKeepsItForTheCacheTime()
        {
            // DOW 7 from midnight to one tick before the next midnight, so this task matches
            // whatever the clock reads now.
            var tasks = new List<ScheduleTask> { new ScheduleTask(7, TimeSpan.Zero, TimeSpan.FromDays(1) - TimeSpan.FromTicks(1)) };
            var searcher = new ScheduleTaskSearcher(tasks, TimeSpan.FromHours(1));

            ScheduleTask found = searcher.Find();
            // Clearing the list after the first Find shows that the second Find returns the cached
            // task within the one-hour cache time.
            tasks.Clear();

            Assert.Same(found, searcher.Find());
            Assert.NotNull(found);
            // A searcher made without a cache time over the now empty list finds nothing.
            Assert.Null(new ScheduleTaskSearcher(tasks).Find());
        }

        [Fact]
        public void TaskMatchesItsWeekdayFromStartUpToButNotIncludingEnd()
        {
            var tasks = new[] { Task(1, 8, 12) };   // Tuesday 08:00-12:00

            Assert.Same(tasks[0], ScheduleTask.FindFirstSheduleTask(Monday.AddDays(1).AddHours(8), tasks));
            // 12:00 is the end of the interval and so is excluded; 09:00 on Monday is the wrong
            // day.
            Assert.Null(ScheduleTask.FindFirstSheduleTask(Monday.AddDays(1).AddHours(12), tasks));
            Assert.Null(ScheduleTask.FindFirstSheduleTask(Monday.AddHours(9), tasks));
        }

        [Fact]
        public void UnusedTasksAreSkippedAndDowAboveSixMatchesEveryDay()
        {
            // The unused task would match Sunday, Monday.AddDays(6), so everyDay is returned only
            // because the unused task is skipped.
            var off = Task(6, 0, 23); off.IsUsed = false;
            var everyDay = Task(7, 0, 23);
            var tasks = new[] { off, everyDay };

            Assert.Same(everyDay, ScheduleTask.FindFirstSheduleTask(Monday.AddDays(6).AddHours(10), tasks));
            Assert.Same(everyDay, ScheduleTask.FindFirstSheduleTask(Monday.AddDays(3).AddHours(10), tasks));
        }

        [Fact]
        public void NextTaskIsTheLaterOneTodayThenTheNextDayThenWrapsToTheFirst()
        {
            var monday = Task(0, 10, 11);
            var wednesday = Task(2, 10, 11);
            var tasks = new List<ScheduleTask> { monday, wednesday };

            // Monday 09:00 picks Monday's 10:00 task; Monday 12:00 is past it, so Wednesday's is
            // picked; Friday 00:00 has no task left in the week and wraps to Monday's.
            Assert.Same(monday, ScheduleTask.GetNextSheduleTask(Monday.AddHours(9), tasks));
            Assert.Same(wednesday, ScheduleTask.GetNextSheduleTask(Monday.AddHours(12), tasks));
            Assert.Same(monday, ScheduleTask.GetNextSheduleTask(Monday.AddDays(4), tasks));
        }

        [Fact]
        public void DowCountsFromMondayAndSundayIsSix()
        {
            Assert.Equal(DayOfWeek.Monday, Task(0, 0, 1).DayOfWeek);
            Assert.Equal(DayOfWeek.Sunday, Task(6, 0, 1).DayOfWeek);
            Assert.Equal(6, DayOfWeek.Sunday.ToSheduleTaskDayOfWeek());
            Assert.Equal(4, DayOfWeek.Friday.ToSheduleTaskDayOfWeek());
        }

        [Fact]
        public void IntervalsSortByDayThenStartWithNullFirst()
        {
            var list = new List<ScheduleTask> { Task(1, 5, 6), null, Task(0, 9, 10), Task(0, 7, 8) };
            // Null sorts first, then tasks sort by DOW and then by start, so the two DOW 0 tasks
            // at 7 and 9 come before the DOW 1 task.
            list.Sort(ScheduleTask.CompareScheduleIntervals);

            Assert.Null(list[0]);
            Assert.Equal(7, list[1].StartTime.Hour);
            Assert.Equal(9, list[2].StartTime.Hour);
            Assert.Equal(1, list[3].DOW);
        }
    }
}
