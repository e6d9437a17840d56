// Stand-in for the scheduler's interop assembly (the host program that loads these libraries
// can't be had here): the plain value types and enums that the libraries name.
using System;

namespace Preactor
{
    public enum SearchDirection
    {
        First,
        SearchForward
    }

    public enum OperationSelection
    {
        Selected,
        SelectedOperation
    }

    public enum OperationReferencePoint
    {
        ProcessingStartTime
    }

    /// <summary>
    /// A record's key; equal keys are equal as dictionary keys.
    /// </summary>
    public struct PrimaryKey
    {
        public PrimaryKey(int value)
        {
            Value = value;
        }

        public PrimaryKey(double value)
            : this((int)value)
        {
        }

        public int Value { get; }
    }

    public struct FormatFieldPair
    {
        public FormatFieldPair(int formatNumber, int fieldNumber)
        {
            FormatNumber = formatNumber;
            FieldNumber = fieldNumber;
        }

        public int FormatNumber { get; }
        public int FieldNumber { get; }
    }

    /// <summary>
    /// The columns (X) and rows (Y) of a grid field.
    /// </summary>
    public struct MatrixDimensions
    {
        public MatrixDimensions(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; }
        public int Y { get; }
    }

    public struct OperationTimes
    {
        public OperationTimes(DateTime changeStart, DateTime processEnd)
        {
            ChangeStart = changeStart;
            ProcessEnd = processEnd;
        }

        public DateTime ChangeStart { get; }
        public DateTime ProcessEnd { get; }
    }

    public struct DateTimeSpan
    {
        public DateTimeSpan(DateTime end)
        {
            End = end;
        }

        public DateTime End { get; }
    }

    /// <summary>
    /// Efficiency is a percentage: 100 is full speed, 0 is off shift.
    /// </summary>
    public struct CalendarState
    {
        public CalendarState(double efficiency)
        {
            Efficiency = efficiency;
        }

        public double Efficiency { get; }
    }

    public struct CalendarStateChange
    {
        public CalendarStateChange(DateTime changeTime, CalendarState currentState)
        {
            ChangeTime = changeTime;
            CurrentState = currentState;
        }

        public DateTime ChangeTime { get; }
        public CalendarState CurrentState { get; }
    }
}
