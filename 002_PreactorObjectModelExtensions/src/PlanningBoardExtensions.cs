using System;
using System.Collections.Generic;
using System.Linq;
using Preactor.ObjectModel;
using Preactor.ObjectModel.Entities;
using Preactor.ObjectModel.Interfaces;

namespace Preactor.ObjectModelExtensions
{
    public static class PlanningBoardExtensions
    {
        /// <summary>
        ///     Unallocates all operations from the terminator time to the end of the schedule horizon.
        /// </summary>
        public static void ClearPlanningBoard(this IPlanningBoard planningBoard)
        {
            DateTimeSpan scheduleHorizon = planningBoard.ScheduleHorizon;
            // Only operations whose processing start lies between the terminator and the horizon
            // end are unallocated; work before the terminator is untouched.
            planningBoard.UnallocateAll(planningBoard.TerminatorTime, scheduleHorizon.End, OperationReferencePoint.ProcessingStartTime);
        }

        /// <summary>
        ///     Move the terminator to the specified date/time.
        /// </summary>
        /// <param name="planningBoard">The planning board</param>
        /// <param name="dateTime">The date/time</param>
        public static void MoveTerminator(this IPlanningBoard planningBoard, DateTime dateTime) =>
            planningBoard.TerminatorTime = dateTime;

        /// <summary>
        ///     Returns the available time for a resource in the time span specified
        /// </summary>
        /// <param name="planningBoard"></param>
        /// <param name="resourceName"></param>
        /// <param name="startTime">start dateTime</param>
        /// <param name="endTime">end dateTime</param>
        public static TimeSpan GetShiftPatternDuration(this IPlanningBoard planningBoard, string resourceName, DateTime startTime, DateTime endTime)
        {
            List<CalendarStateChange> csShiftPatterns = planningBoard.GetCalendarStateShiftPatterns(resourceName, startTime, endTime);
            var duration = new List<KeyValuePair<double, TimeSpan>>();
            // Each interval from one change point to the next is weighted by the state at its
            // start, so the result has one fewer entry than the change list.
            for (var i = 1; i < csShiftPatterns.Count; i++)
            {
                TimeSpan time = csShiftPatterns[i].ChangeTime - csShiftPatterns[i - 1].ChangeTime;
                double eff = csShiftPatterns[i - 1].CurrentState.Efficiency;
                // Efficiency is held as a percentage; zero stays zero so off-shift time adds
                // nothing. For example 2 hours at 75 counts 1.5 hours.
                if (eff > 0) eff = eff/100;
                duration.Add(new KeyValuePair<double, TimeSpan>(eff, time));
            }
            double multipliedTime = duration.Select(x => x.Key*x.Value.TotalSeconds).Sum();
            return TimeSpan.FromSeconds(multipliedTime);
        }

        /// <summary>
        ///     Returns a list of ShiftPattern inside a list of CalendarStateChange
        /// </summary>
        /// <param name="planningBoard"></param>
        /// <param name="resourceName">resource name</param>
        /// <param name="startDate">start datetime</param>
        /// <param name="endDate">end datetime</param>
        public static List<CalendarStateChange> GetCalendarStateShiftPatterns(this IPlanningBoard planningBoard, string resourceName, DateTime startDate, DateTime endDate)
        {
            int resourceNumber = planningBoard.GetResourceNumber(resourceName);

            var csShiftPatterns = new List<CalendarStateChange>();
            CalendarState? currentCalendar = planningBoard.GetCurrentCalendarState(resourceNumber, startDate);

            // No calendar state at the start yields an empty list, which makes the duration zero.
            if (currentCalendar == null) return csShiftPatterns;

            // The first entry is pinned to the requested start even if the state began earlier.
            var calendarState = new CalendarStateChange(startDate, currentCalendar.Value);
            csShiftPatterns.Add(calendarState);

            CalendarStateChange? nextCalendar = planningBoard.GetNextCalendarState(resourceNumber, startDate);
            while (nextCalendar != null && startDate < endDate)
            {
                // Change points at or after the end are not added, but the loop still advances
                // past them until one passes the end or none remain.
                if (nextCalendar.Value.ChangeTime < endDate)
                    csShiftPatterns.Add(nextCalendar.Value);
                startDate = nextCalendar.Value.ChangeTime;
                nextCalendar = planningBoard.GetNextCalendarState(resourceNumber, startDate);
            }

            CalendarState? lastCalendar = planningBoard.GetCurrentCalendarState(resourceNumber, endDate);
            if (lastCalendar != null)
            {
                // The last entry is pinned to the requested end so the final interval is cut
                // there.
                var finalCalendarState = new CalendarStateChange(endDate, lastCalendar.Value);
                csShiftPatterns.Add(finalCalendarState);
            }
            return csShiftPatterns;
        }
    }
}
