// Stand-in for the scheduler's planning board (the host program that loads these libraries can't
// be had here). Operations are the records of the format that holds the JOBSRESOURCEFIELD field,
// resources the records of Resources, found by their Name; a resource's number is its record
// number.
using System;
using System.Collections.Generic;
using System.Linq;
using Preactor.Interop.PreactorObject;

namespace Preactor
{
    public class PlanningBoard : IPlanningBoard
    {
        private const string Unspecified = "Unspecified";
        private const int HorizonDays = 28;
        private readonly PreactorObj database;
        private readonly List<(int Resource, DateTime Time, double Efficiency)> calendar = new List<(int, DateTime, double)>();

        public PlanningBoard(PreactorObj database)
        {
            this.database = database;
        }

        public DateTime TerminatorTime { get; set; }

        /// <summary>
        /// Starts at the terminator.
        /// </summary>
        public DateTimeSpan ScheduleHorizon => new DateTimeSpan(TerminatorTime.AddDays(HorizonDays));

        /// <summary>
        /// The operations marked located, and whether locate is on: what the board shows highlighted.
        /// </summary>
        public HashSet<int> LocatedOperations { get; } = new HashSet<int>();

        public bool LocateState { get; private set; }

        private FormatFieldPair ResourceNames => database.Named(database.GetFormatNumber("Resources"), "Name");

        /// <summary>
        /// -1 for an unknown name.
        /// </summary>
        public int GetResourceNumber(string resourceName) =>
            database.FindMatchingRecord(ResourceNames, 0, resourceName, SearchDirection.First);

        public bool PutOperationOnResource(int recordNumber, int resourceNumber, DateTime time)
        {
            if (!IsResource(resourceNumber))
                return false;
            Write(recordNumber, "JOBSRESOURCEFIELD", database.Read<string>(ResourceNames, resourceNumber));
            Write(recordNumber, "LAUNCH TIME", time);
            Write(recordNumber, "START TIME", time);
            Write(recordNumber, "END TIME", time + Length(recordNumber));
            return true;
        }

        /// <summary>
        /// Writes nothing: the change start is the later of the time and the last end on that
        /// resource, the process end follows after the operation's length.
        /// </summary>
        public OperationTimes? TestOperationOnResource(int recordNumber, int resourceNumber, DateTime time)
        {
            if (!IsResource(resourceNumber))
                return null;
            DateTime changeStart = OperationsOn(resourceNumber).Select(operation => Read<DateTime>(operation, "END TIME"))
                .Concat(new[] { time }).Max();
            return new OperationTimes(changeStart, changeStart + Length(recordNumber));
        }

        public void UnallocateOperation(int recordNumber, OperationSelection selection) =>
            Write(recordNumber, "JOBSRESOURCEFIELD", Unspecified);

        public void UnallocateAll(DateTime from, DateTime to, OperationReferencePoint referencePoint)
        {
            foreach (int operation in Operations().Where(operation => Read<DateTime>(operation, "START TIME") >= from
                                                                   && Read<DateTime>(operation, "START TIME") <= to))
                UnallocateOperation(operation, OperationSelection.Selected);
        }

        /// <summary>
        /// Each operation on the resource ends its length after its start.
        /// </summary>
        public void RecalculateOperationTimes(int resourceNumber)
        {
            foreach (int operation in OperationsOn(resourceNumber))
                Write(operation, "END TIME", Read<DateTime>(operation, "START TIME") + Length(operation));
        }

        public void SetOperationLocateState(int recordNumber, bool state)
        {
            if (state)
                LocatedOperations.Add(recordNumber);
            else
                LocatedOperations.Remove(recordNumber);
        }

        public void SetLocateState(bool state) => LocateState = state;

        /// <summary>
        /// From that time on the resource works at that efficiency, a percentage. For the example
        /// and tests: in the host, its users draw the calendars.
        /// </summary>
        public void AddCalendarChange(int resourceNumber, DateTime time, double efficiency) =>
            calendar.Add((resourceNumber, time, efficiency));

        public CalendarState? GetCurrentCalendarState(int resourceNumber, DateTime time) =>
            calendar.Where(change => change.Resource == resourceNumber && change.Time <= time).OrderBy(change => change.Time)
                .Select(change => (CalendarState?)new CalendarState(change.Efficiency)).LastOrDefault();

        public CalendarStateChange? GetNextCalendarState(int resourceNumber, DateTime time) =>
            calendar.Where(change => change.Resource == resourceNumber && change.Time > time).OrderBy(change => change.Time)
                .Select(change => (CalendarStateChange?)new CalendarStateChange(change.Time, new CalendarState(change.Efficiency)))
                .FirstOrDefault();

        private bool IsResource(int resourceNumber) =>
            resourceNumber >= 1 && resourceNumber <= database.RecordCount(ResourceNames.FormatNumber);

        private IEnumerable<int> Operations() =>
            Enumerable.Range(1, database.RecordCount(database.Classified("JOBSRESOURCEFIELD").FormatNumber));

        private IEnumerable<int> OperationsOn(int resourceNumber) =>
            Operations().Where(operation => Read<string>(operation, "JOBSRESOURCEFIELD") == database.Read<string>(ResourceNames, resourceNumber));

        private TimeSpan Length(int recordNumber) => TimeSpan.FromDays(Read<double>(recordNumber, "TOTAL PROCESS TIME"));

        private T Read<T>(int recordNumber, string classification) => database.Read<T>(database.Classified(classification), recordNumber);

        private void Write(int recordNumber, string classification, object value) =>
            database.Write(database.Classified(classification), recordNumber, value);
    }
}
