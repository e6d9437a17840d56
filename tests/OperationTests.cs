/*
 * Exercises the operation extensions against a scheduler database that the SchedulerTest base
 * builds afresh for each test, with resources, groups and operations added through its helpers and
 * times counted from its Monday start. Most tests schedule an operation on a resource first, since
 * the time-setting, unscheduling and clearing calls act on allocated operations, then assert on
 * the operation's fields, its raised events or the board's state. Calendar changes written
 * straight to the board give the efficiency periods that working-time results are weighed against.
 */
using System;
using System.Linq;
using Preactor;
using Preactor.ObjectModel.BaseTypes;
using Preactor.ObjectModel.Entities;
using Preactor.ObjectModel.Utilities;
using Preactor.ObjectModelExtensions;
using Preactor.ObjectModelExtensions.Entities;
using Xunit;

namespace Tests
{
    public class OperationTests : SchedulerTest
    {
        [Fact]
        public void ScheduleEvaluatesAndPutsTheOperationOnTheResource()
        {
            AddResource("Lathe");
            // Two hours at quantity 1, so the evaluated length puts the end at Monday plus two
            // hours.
            Operation operation = AddOperation(hours: 2);
            int events = 0;
            // Counts Scheduled events; only the successful call below should raise one.
            operation.Scheduled += (sender, e) => events++;

            Assert.False(operation.IsScheduled);
            Assert.True(operation.Schedule("Lathe", Monday));
            Assert.True(operation.IsScheduled);
            Assert.Equal("Lathe", operation.ResourceName);
            Assert.Equal(Monday.AddHours(2), operation.EndTime);
            // No resource named Mill was added, so this call returns false and raises no event,
            // leaving the count at one.
            Assert.False(operation.Schedule("Mill", Monday));
            Assert.Equal(1, events);
        }

        [Fact]
        public void UnscheduleTakesTheOperationOffUnlessItIsLocked()
        {
            AddResource("Lathe");
            Operation operation = AddOperation();
            Operation locked = AddOperation();
            operation.Schedule("Lathe", Monday);
            locked.Schedule("Lathe", Monday);
            // Locked only after both are on the resource, so the lock is what keeps it there when
            // Unschedule runs.
            locked.IsLocked = true;
            int events = 0;
            operation.Unscheduled += (sender, e) => events++;
            locked.Unscheduled += (sender, e) => events++;

            operation.Unschedule();
            locked.Unschedule();

            Assert.False(operation.IsScheduled);
            Assert.True(locked.IsScheduled);
            // Only the unlocked operation's Unscheduled handler fires; the call on the locked one
            // changes nothing.
            Assert.Equal(1, events);
        }

        [Fact]
        public void StaticScheduleAndUnscheduleExtensions()
        {
            AddResource("Lathe");
            Operation operation = AddOperation();
            Operation locked = AddOperation();

            // Same calls through the static form of the extension methods, with the same lock
            // rule.
            Assert.True(OperationExtensions.Schedule(operation, "Lathe", Monday));
            Assert.True(OperationExtensions.Schedule(locked, "Lathe", Monday));
            locked.IsLocked = true;
            OperationExtensions.Unschedule(operation);
            OperationExtensions.Unschedule(locked);

            Assert.False(operation.IsScheduled);
            Assert.True(locked.IsScheduled);
        }

        [Fact]
        public void QuickScheduleTakesTheResourceThatFinishesEarliestAtItsChangeStart()
        {
            AddResource("Lathe 1");
            AddResource("Lathe 2");
            AddGroup("Lathes", "Lathe 1", "Lathe 2");
            // Lathe 1 is busy until Monday plus three hours and Lathe 2 until Monday plus one
            // hour, so the one-hour operation finishes first on Lathe 2, at plus two hours, with
            // its setup starting at plus one.
            AddOperation(hours: 3).Schedule("Lathe 1", Monday);
            AddOperation(hours: 1).Schedule("Lathe 2", Monday);
            Operation operation = AddOperation(hours: 1);
            // The group is read from this field, which holds the group's name.
            operation.SetFieldValue("Resource Group", "Lathes");

            Assert.True(operation.QuickSchedule(Monday));

            Assert.Equal("Lathe 2", operation.ResourceName);
            Assert.Equal(Monday.AddHours(1), operation.SetupStartTime);
        }

        [Fact]
        public void QuickScheduleThrowsWhereNoResourceCanTakeTheOperation()
        {
            // Lathe 1 is named in the group grid but never added as a resource, so no candidate is
            // left and QuickSchedule throws rather than returning false.
            AddGroup("Lathes", "Lathe 1");
            Operation operation = AddOperation();
            operation.SetFieldValue("Resource Group", "Lathes");

            Assert.Throws<InvalidOperationException>(() => operation.QuickSchedule(Monday));
        }

        [Fact]
        public void SetBatchTimeDurationMovesTheEndToTheStartPlusTheDuration()
        {
            AddResource("Lathe");
            Operation operation = AddOperation();
            operation.Schedule("Lathe", Monday);

            // Switches the process time type to Time Per Batch and sets the end to the scheduled
            // start plus five hours.
            operation.SetBatchTimeDuration(TimeSpan.FromHours(5));

            Assert.Equal("Time Per Batch", operation.GetFieldValue<string>("Process Time Type"));
            Assert.Equal(Monday.AddHours(5), operation.EndTime);
        }

        [Fact]
        public void SetBatchTimeDurationRejectsUnscheduledOperationsAndNegativeDurations()
        {
            AddResource("Lathe");
            Operation operation = AddOperation();

            // Not yet scheduled, so the call throws; once scheduled, a negative duration throws
            // the range exception instead.
            Assert.Throws<ArgumentException>(() => operation.SetBatchTimeDuration(TimeSpan.FromHours(1)));
            operation.Schedule("Lathe", Monday);
            Assert.Throws<ArgumentOutOfRangeException>(() => operation.SetBatchTimeDuration(TimeSpan.FromHours(-1)));
        }

        [Fact]
        public void SetEndTimeMakesTheWorkingTimeToTheEndTheBatchTime()
        {
            AddResource("Lathe");
            // Calendar at 100 percent from Monday and at 50 percent from four hours later.
            Board.AddCalendarChange(1, Monday, 100);
            Board.AddCalendarChange(1, Monday.AddHours(4), 50);
            Operation operation = AddOperation();
            operation.Schedule("Lathe", Monday);

            // Working time to the end is four hours at 100 percent plus four hours at 50 percent,
            // which counts as two, so Batch Time becomes six hours and the end is read back as
            // Monday plus six hours.
            operation.SetEndTime(Monday.AddHours(8), ProcessTimeType.EndTime);

            Assert.Equal(TimeSpan.FromHours(6), operation.GetFieldValue<TimeSpan>("Batch Time"));
            Assert.Equal(Monday.AddHours(6), operation.EndTime);
        }

        [Fact]
        public void SetEndTimeLeavesOtherProcessTypesAndRejectsUnscheduledOperations()
        {
            AddResource("Lathe");
            Operation operation = AddOperation();

            Assert.Throws<ArgumentException>(() => operation.SetEndTime(Monday, ProcessTimeType.EndTime));
            operation.Schedule("Lathe", Monday);
            // Only ProcessTimeType.EndTime moves anything, so the end stays at the one hour
            // AddOperation gave.
            operation.SetEndTime(Monday.AddHours(8), ProcessTimeType.TimePerBatch);
            Assert.Equal(Monday.AddHours(1), operation.EndTime);
        }

        [Fact]
        public void SplitOperationGivesTheRestToACopyWithTheNextLotNumber()
        {
            Operation operation = AddOperation(20);
            operation.OrderNumber = "ORDER-1";
            operation.Quantity = 100;
            operation.LotSize = 100;

            // Of 100, the original keeps 30 in both quantity and lot size and the copy takes the
            // other 70, with the next lot number, the same order and operation number, and its own
            // Id.
            Operation copy = operation.SplitOperation(30);

            Assert.Equal(30, operation.Quantity);
            Assert.Equal(30, operation.LotSize);
            Assert.Equal(70, copy.Quantity);
            Assert.Equal(70, copy.LotSize);
            Assert.Equal(operation.LotNumber + 1, copy.LotNumber);
            Assert.Equal("ORDER-1", copy.OrderNumber);
            Assert.Equal(20, copy.OperationNumber);
            Assert.NotEqual(operation.Id, copy.Id);
        }

        [Fact]
        public void SplitOperationRejectsAQuantityOfAtLeastTheOperationsAndMakesNoCopy()
        {
            Operation operation = AddOperation();
            operation.Quantity = 10;

            // Splitting off the whole quantity of 10 throws before any copy is made, so the model
            // still holds a single operation.
            Assert.Throws<ArgumentException>(() => operation.SplitOperation(10));
            Assert.Single(Model.GetAllOperations());
        }

        [Theory]
        [InlineData(WindowFilter.All, new[] { 1, 2, 3, 4 })]
        [InlineData(WindowFilter.StartsIn, new[] { 2, 3 })]
        [InlineData(WindowFilter.EndsIn, new[] { 1, 2 })]
        [InlineData(WindowFilter.StartsAndEndsIn, new[] { 2 })]
        [InlineData(WindowFilter.StartInEndsAfter, new[] { 3 })]
        [InlineData(WindowFilter.StartBeforeEndsAfter, new[] { 4 })]
        [InlineData(WindowFilter.StartsBeforeEndsIn, new[] { 1 })]
        public void WindowFiltersOperationsAgainstTheWindow(WindowFilter filter, int[] operationNumbers)
        {
            // Against a window from 10:00 to 14:00.
            var hours = new[] { (8, 11), (11, 13), (12, 16), (9, 15), (15, 17) };
            // Numbers run from 1 and index the hour pairs, so operation n spans hours[n - 1];
            // against the 10:00 to 14:00 window, 1 starts before and ends in, 2 lies inside, 3
            // starts in and ends after, 4 spans it and 5 falls wholly after, which is why even All
            // leaves it out.
            for (int number = 1; number <= hours.Length; number++)
            {
                Operation operation = AddOperation(number);
                operation.SetupStartTime = Monday.Date.AddHours(hours[number - 1].Item1);
                operation.EndTime = Monday.Date.AddHours(hours[number - 1].Item2);
            }

            var window = Model.GetAllOperations().Window(Monday.Date.AddHours(10), Monday.Date.AddHours(14), filter);

            // Results come back in operation-number order, matching the expected arrays.
            Assert.Equal(operationNumbers, window.Select(operation => operation.OperationNumber));
        }

        [Fact]
        public void HighlightMarksTheOperationsLocatedAndTurnsLocateOn()
        {
            Operation first = AddOperation();
            Operation second = AddOperation();
            Operation third = AddOperation();

            // Each form turns LocateState on, so it is switched off between calls to show that the
            // next call sets it again.
            first.HighlightOperation();
            Assert.True(Board.LocateState);
            Board.SetLocateState(false);
            new[] { second }.HighlightOperations();
            Assert.True(Board.LocateState);
            Board.SetLocateState(false);
            new[] { third }.HighlightOperations(0);
            Assert.True(Board.LocateState);
            // An empty list adds no record and does not throw.
            new Operation[0].HighlightOperations(0);

            // Records 1 to 3 are the three operations in creation order, located across the
            // separate calls.
            Assert.Equal(new[] { 1, 2, 3 }, Board.LocatedOperations.OrderBy(record => record));
        }

        [Fact]
        public void EvaluateRecordSetsTheLengthAndUpdateRecordDoesNot()
        {
            Operation operation = AddOperation(hours: 2);
            operation.Quantity = 3;

            // Two hours per unit at quantity 3 gives six hours; UpdateRecord after dropping the
            // quantity to 1 keeps six, since it does not re-evaluate the length.
            operation.EvaluateRecord();
            Assert.Equal(TimeSpan.FromHours(6), operation.TotalProcessTime);
            operation.Quantity = 1;
            operation.UpdateRecord();
            Assert.Equal(TimeSpan.FromHours(6), operation.TotalProcessTime);
        }

        [Fact]
        public void ClearPlanningBoardUnallocatesFromTheTerminatorToTheHorizonEnd()
        {
            AddResource("Lathe");
            Operation before = AddOperation();
            Operation inside = AddOperation();
            Operation after = AddOperation();
            // One day before the terminator, one day after it, and sixty days out.
            before.Schedule("Lathe", Monday.AddDays(-1));
            inside.Schedule("Lathe", Monday.AddDays(1));
            after.Schedule("Lathe", Monday.AddDays(60));
            IPlanningBoard board = Model.Preactor.PlanningBoard;

            board.MoveTerminator(Monday);
            // Only the operation between the terminator and the horizon end is unallocated; the
            // one before the terminator and the one past the horizon end stay scheduled, and the
            // terminator stays where it was moved.
            board.ClearPlanningBoard();

            Assert.Equal(Monday, board.TerminatorTime);
            Assert.True(before.IsScheduled);
            Assert.False(inside.IsScheduled);
            Assert.True(after.IsScheduled);
        }

        [Fact]
        public void ShiftPatternsCutTheCalendarAtTheRangeAndWeighItByEfficiency()
        {
            AddResource("Lathe");
            Board.AddCalendarChange(1, Monday, 100);
            Board.AddCalendarChange(1, Monday.AddHours(2), 0);
            Board.AddCalendarChange(1, Monday.AddHours(3), 75);
            Board.AddCalendarChange(1, Monday.AddHours(10), 100);
            IPlanningBoard board = Model.Preactor.PlanningBoard;

            // Over hours 1 to 5 the changes are cut to start at 1, keep those at 2 and 3, end at 5
            // and drop the one at 10; weighed by efficiency that is 1 hour at 100, none at 0 and 2
            // hours at 75, giving 2.5 hours.
            var patterns = board.GetCalendarStateShiftPatterns("Lathe", Monday.AddHours(1), Monday.AddHours(5));

            Assert.Equal(new[] { 1, 2, 3, 5 }, patterns.Select(change => (change.ChangeTime - Monday).Hours));
            Assert.Equal(TimeSpan.FromHours(2.5), board.GetShiftPatternDuration("Lathe", Monday.AddHours(1), Monday.AddHours(5)));
            // A range starting before the first calendar change yields no patterns and a zero
            // duration.
            Assert.Empty(board.GetCalendarStateShiftPatterns("Lathe", Monday.AddHours(-1), Monday.AddHours(5)));
            Assert.Equal(TimeSpan.Zero, board.GetShiftPatternDuration("Lathe", Monday.AddHours(-1), Monday.AddHours(5)));
        }
    }
}
