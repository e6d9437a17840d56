using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Preactor.ObjectModel;
using Preactor.ObjectModel.BaseTypes;
using Preactor.ObjectModel.Entities;
using Preactor.ObjectModel.Interfaces;
using Preactor.ObjectModelExtensions.Entities;

namespace Preactor.ObjectModelExtensions
{
    public static partial class OperationExtensions
    {
        /// <summary>
        ///     Highlights the Operation on the Planning Board.
        /// </summary>
        public static void HighlightOperation<T>(this T operation)
            where T : PreactorRecord, IOperation
        {
            IPlanningBoard board = operation.PreactorObjectModel.Preactor.PlanningBoard;
            board.SetOperationLocateState(operation.RecordNumber, true);
            board.SetLocateState(true);
        }

        /// <summary>
        ///     Highlights a list of Operations on the Planning Board.
        /// </summary>
        public static void HighlightOperations<T>(this IEnumerable<T> operations, int durationInMilliseconds)
            where T : PreactorRecord, IOperation
        {
            Debug.Assert(durationInMilliseconds >= 0, "durationInMilliseconds must be equal or greater than 0");

            if (operations == null)
                throw new NullReferenceException("Operations is null");

            // An empty sequence highlights nothing; otherwise the board is taken from the first
            // element.
            if (!operations.Any())
                return;
            IPlanningBoard board = operations.First().PreactorObjectModel.Preactor.PlanningBoard;

            // Each operation is marked in turn; with a non-zero duration the board refreshes after
            // every pause, so the highlights appear one by one.
            foreach (T operation in operations)
            {
                board.SetOperationLocateState(operation.RecordNumber, true);
                if (durationInMilliseconds != 0)
                {
                    Thread.Sleep(durationInMilliseconds);
                    board.SetLocateState(true);
                }
            }
            // Final refresh covers the zero-duration case, where nothing was refreshed inside the
            // loop.
            board.SetLocateState(true);
        }

        /// <summary>
        ///     Highlights a list of Operations on the Planning Board.
        /// </summary>
        public static void HighlightOperations<T>(this IEnumerable<T> operations)
            where T : PreactorRecord, IOperation =>
            operations.HighlightOperations(200);

        /// <summary>
        ///     Schedules an operation onto the specified resource at the specified date/time.
        /// </summary>
        /// <param name="operation">The operation to schedule</param>
        /// <param name="resourceName">The name of the resource</param>
        /// <param name="dateTime">The date/time</param>
        public static bool Schedule<T>(this T operation, string resourceName, DateTime dateTime)
            where T : PreactorRecord, IOperation
        {
            IPreactor preactor = operation.PreactorObjectModel.Preactor;
            IPlanningBoard board = preactor.PlanningBoard;

            int resourceNumber = board.GetResourceNumber(resourceName);
            // The record is evaluated before placement so the board works from the current field
            // values of the operation.
            preactor.EvaluateRecord(operation.FormatName, operation.RecordNumber);

            bool isAllocated = board.PutOperationOnResource(operation.RecordNumber, resourceNumber, dateTime);
            if (!isAllocated)
                MessageBox.Show($"The operation: {operation} could not be placed on the resource: {resourceName}, at time: {dateTime}");
            return isAllocated;
        }

        /// <summary>
        ///     Searches the entire resource group to find the best available time for the specified operation and then schedules
        ///     the operation onto that resource.
        /// </summary>
        /// <param name="operation">The operation to schedule</param>
        /// <param name="dt">The date/time to search from</param>
        public static bool QuickSchedule<T>(this T operation, DateTime dt)
            where T : PreactorRecord, IOperation
        {
            PreactorObjectModel p = operation.PreactorObjectModel;
            IPlanningBoard board = p.Preactor.PlanningBoard;
            IResourceGroup<IResource> resourceGroup = Preactor.ObjectModel.Utilities.PreactorObjectModelExtensions.GetResourceGroupByName(p, operation.GetFieldValue<string>("Resource Group"));

            // Every resource in the group is tested at the same search time; only the results are
            // compared.
            IEnumerable<string> resourceNames = resourceGroup.ResourceNames;
            // Only meaningful once a resource has been chosen; the empty-name check below makes
            // the first candidate win regardless of this value.
            DateTime leastAvailableTime = new DateTime();
            DateTime startTime = new DateTime();
            string allocatedResource = string.Empty;

            foreach (string name in resourceNames)
            {
                // test each resource in the group
                int resourceNumber = board.GetResourceNumber(name);
                OperationTimes? times = board.TestOperationOnResource(operation.RecordNumber, resourceNumber, dt);

                // A null result means the operation cannot run on this resource, so it is skipped.
                if (!times.HasValue)
                    continue;

                // The resource finishing processing earliest wins; on equal end times the earlier
                // resource in the group is kept because the comparison is strict.
                if (allocatedResource == string.Empty || times.Value.ProcessEnd < leastAvailableTime)
                {
                    leastAvailableTime = times.Value.ProcessEnd;
                    allocatedResource = name;
                    // The change start is kept, not the process start, so the operation is placed
                    // with its setup included.
                    startTime = times.Value.ChangeStart;
                }
            }

            if (allocatedResource == string.Empty)
                throw new InvalidOperationException($"A start time could not be found to schedule the operation: {operation}");

            // Placement can still fail after testing, in which case Schedule shows its message and
            // this returns false.
            return operation.Schedule(allocatedResource, startTime);
        }

        /// <summary>
        ///     Changes the batch time of an operation, forces a recalculation of all the operation times on the associated
        ///     resource.
        /// </summary>
        /// <param name="operation">The operation to change</param>
        /// <param name="duration">The new time of the operation</param>
        public static void SetBatchTimeDuration<T>(this T operation, TimeSpan duration)
            where T : PreactorRecord, IOperation
        {
            IPreactor preactor = operation.PreactorObjectModel.Preactor;
            IPlanningBoard board = preactor.PlanningBoard;

            if (!operation.IsScheduled)
                throw new ArgumentException($"The operation {operation} is not scheduled. Cannot change its batch time.\r\nPlease schedule the operation first.");

            // Zero is allowed; only negative durations are rejected.
            if (duration.TotalSeconds < 0)
                throw new ArgumentOutOfRangeException($"Duration for operation {operation}can't be negative.");

            // The time type is switched to per-batch so the batch time written next is used as the
            // whole operation length.
            operation.SetFieldValue("Process Time Type", "Time Per Batch");
            operation.SetFieldValue("Batch Time", duration);
            int resourceNumber = board.GetResourceNumber(operation.ResourceName);
            // Evaluation must come before recalculation so the resource picks up the new batch
            // time.
            preactor.EvaluateRecord(operation.FormatName, operation.RecordNumber);
            board.RecalculateOperationTimes(resourceNumber);
        }

        /// <summary>
        ///     Sets an operation's end time to the specified time. If the process time type is set to FixedLength then the batch
        ///     time will be adjusted accordingly.
        /// </summary>
        /// <param name="operation">The operation to change</param>
        /// <param name="endTime">The desired ending time</param>
        /// <param name="processType">The type of end time being changed</param>
        public static void SetEndTime<T>(this T operation, DateTime endTime, ProcessTimeType processType)
            where T : PreactorRecord, IOperation
        {
            IPlanningBoard board = operation.PreactorObjectModel.Preactor.PlanningBoard;

            if (!operation.IsScheduled)
                throw new ArgumentException($"The operation: {operation} must be schedule, before setting the end time.");

            switch (processType)
            {
                case ProcessTimeType.EndTime:
                    // Working time between setup start and the requested end, weighted by calendar
                    // efficiency, becomes the new batch time. For example 8 hours at 50%
                    // efficiency gives 4 hours.
                    TimeSpan duration = board.GetShiftPatternDuration(operation.ResourceName, operation.SetupStartTime, endTime);
                    operation.SetBatchTimeDuration(duration);
                    break;

                // Every other process type leaves the operation unchanged.
                default:
                    break;
            }
        }

        /// <summary>
        ///     Split the specified operation at the specified quantity
        /// </summary>
        /// <param name="operation">The operation to split</param>
        /// <param name="quantity">The quantity to split</param>
        public static T SplitOperation<T>(this T operation, double quantity)
            where T : PreactorRecord, IOperation
        {
            PreactorObjectModel p = operation.PreactorObjectModel;

            // Equal quantity is rejected too, so both parts always keep a positive share when the
            // quantity is positive.
            if (quantity >= operation.Quantity)
                throw new ArgumentException($"The 'quantity' value is greater than the 'operation.Quantity' value, for operation: {operation}");

            // The duplicate is made after the quantity check, so a rejected split leaves no copy.
            T copy = operation.DuplicateOperation();

            // Quantities are only split when the model resolves a product type; otherwise the copy
            // keeps the full original values.
            if (p.ResolveType<IProduct>() != null)
            {
                double origQuantity = operation.Quantity;

                // The original keeps the requested quantity and the copy takes the rest. For
                // example 100 split at 30 leaves 30 here and 70 with lot number plus one on the
                // copy.
                operation.Set("LotSize", quantity);
                operation.Set("Quantity", quantity);

                copy.Set("LotSize", origQuantity - quantity);
                copy.Set("Quantity", origQuantity - quantity);
                copy.Set("LotNumber", operation.LotNumber + 1);
            }

            return copy;
        }

        /// <summary>
        ///     Creates a record in the operation's format that holds a copy of each mapped field of the operation.
        /// </summary>
        /// <param name="operation">The operation to copy</param>
        public static T DuplicateOperation<T>(this T operation)
            where T : PreactorRecord, IOperation
        {
            PreactorObjectModel p = operation.PreactorObjectModel;
            int recordNumber = p.Preactor.CreateRecord(operation.FormatName);
            T copy = p.GetRecord<IOperation>(recordNumber) as T;

            // The key is not copied, so the copy keeps its own.
            foreach (string propertyName in p.TypePreactorFields[operation.GetType()].Where(name => name != "Id"))
                copy.SetValue(propertyName, operation.GetValue(propertyName));
            return copy;
        }

        /// <summary>
        ///     Unschedules an operation onto it's respective resource
        /// </summary>
        /// <param name="operation">The operation to unschedule</param>
        public static void Unschedule<T>(this T operation)
            where T : PreactorRecord, IOperation
        {
            // Locked operations are left in place without any signal to the caller.
            if (operation.IsLocked)
                return;

            IPlanningBoard board = operation.PreactorObjectModel.Preactor.PlanningBoard;
            board.UnallocateOperation(operation.RecordNumber, OperationSelection.Selected);
        }

        /// <summary>
        ///     Returns an operation window. The default filter only returns operations that are within the window.
        /// </summary>
        /// <param name="source">The source of the IEnumerable</param>
        /// <param name="startTime">The start time of the window</param>
        /// <param name="endTime">The end time of the window</param>
        public static IEnumerable<T> Window<T>(this IEnumerable<T> source, DateTime startTime, DateTime endTime)
            where T : IOperation =>
            source.Where(x => (startTime > x.SetupStartTime && startTime < x.EndTime)
                              || (endTime < x.EndTime && endTime > x.SetupStartTime)
                              || (startTime <= x.SetupStartTime && endTime >= x.EndTime));

        /// <summary>
        ///     Returns an operation window with a filter
        /// </summary>
        /// <param name="source">The source of the IEnumerable</param>
        /// <param name="startTime">The start time of the window</param>
        /// <param name="endTime">The end time of the window</param>
        /// <param name="filter">The window filter</param>
        public static IEnumerable<T> Window<T>(this IEnumerable<T> source, DateTime startTime, DateTime endTime, WindowFilter filter)
            where T : IOperation
        {
            switch (filter)
            {
                case WindowFilter.StartsIn:
                    return source.Where(x => startTime <= x.SetupStartTime
                                              && endTime >= x.SetupStartTime);

                case WindowFilter.EndsIn:
                    return source.Where(x => startTime <= x.EndTime
                                             && endTime >= x.EndTime);

                case WindowFilter.StartsAndEndsIn:
                    return source.Where(x => startTime <= x.SetupStartTime
                                              && endTime >= x.SetupStartTime
                                              && endTime >= x.EndTime);

                case WindowFilter.StartInEndsAfter:
                    return source.Where(x => startTime <= x.SetupStartTime
                                              && endTime >= x.SetupStartTime
                                              && endTime < x.EndTime);

                case WindowFilter.StartBeforeEndsAfter:
                    // The window lies wholly inside the operation, starting at or after setup
                    // start and ending before the operation end.
                    return source.Where(x => startTime >= x.SetupStartTime
                                              && endTime < x.EndTime);

                case WindowFilter.StartsBeforeEndsIn:
                    return source.Where(x => startTime >= x.SetupStartTime
                                              &&(startTime <= x.EndTime)
                                              && endTime >= x.EndTime);

                // All and any unlisted value fall back to the overlap filter.
                default: // or All
                    return source.Window(startTime, endTime);
            }
        }

        /// <summary>
        ///     Evaluates the record
        /// </summary>
        /// <param name="operation"></param>
        public static void EvaluateRecord(this Operation operation)
        {
            operation.PreactorObjectModel.Preactor.EvaluateRecord(operation.FormatNumber, operation.RecordNumber);
        }

        /// <summary>
        ///     Silently updates the record without evaluation.
        /// </summary>
        /// <param name="operation"></param>
        public static void UpdateRecord(this Operation operation)
        {
            operation.PreactorObjectModel.Preactor.UpdateRecord(operation.FormatNumber, operation.RecordNumber);
        }
    }
}
