// Stand-in for the scheduler's interop assembly (the host program that loads these libraries
// can't be had here): its two interfaces, with the members the libraries call.
using System;
using System.Collections.Generic;

namespace Preactor
{
    public interface IPreactor
    {
        IPlanningBoard PlanningBoard { get; }

        int GetFormatNumber(string formatName);
        string GetFormatName(int formatNumber);
        int GetFieldNumber(int formatNumber, string fieldName);
        int GetFieldNumber(string formatName, string fieldName);
        IEnumerable<FormatFieldPair> FindClassificationString(string classification);
        FormatFieldPair? FindFirstClassificationString(string classification);

        int RecordCount(int formatNumber);
        int CreateRecord(string formatName);
        int CreateRecord(int formatNumber);
        void DeleteRecord(string formatName, int recordNumber);
        int GetRecordNumber(string formatName, PrimaryKey key);
        int FindMatchingRecord(FormatFieldPair pair, int start, string value, SearchDirection direction);
        int FindMatchingRecord(int formatNumber, int fieldNumber, int start, string value, SearchDirection direction);
        MatrixDimensions MatrixFieldSize(FormatFieldPair pair, int recordNumber);

        string ReadFieldString(FormatFieldPair pair, PrimaryKey key);
        string ReadFieldString(FormatFieldPair pair, int recordNumber);
        string ReadFieldString(FormatFieldPair pair, PrimaryKey key, int x, int y);
        int ReadFieldInt(FormatFieldPair pair, PrimaryKey key);
        int ReadFieldInt(FormatFieldPair pair, int recordNumber);
        int ReadFieldInt(FormatFieldPair pair, PrimaryKey key, int x, int y);
        double ReadFieldDouble(FormatFieldPair pair, PrimaryKey key);
        double ReadFieldDouble(FormatFieldPair pair, PrimaryKey key, int x, int y);
        bool ReadFieldBool(FormatFieldPair pair, PrimaryKey key);
        bool ReadFieldBool(FormatFieldPair pair, PrimaryKey key, int x, int y);
        DateTime ReadFieldDateTime(FormatFieldPair pair, PrimaryKey key);

        void WriteField(FormatFieldPair pair, PrimaryKey key, int value);
        void WriteField(FormatFieldPair pair, PrimaryKey key, bool value);
        void WriteField(FormatFieldPair pair, PrimaryKey key, double value);
        void WriteField(FormatFieldPair pair, PrimaryKey key, string value);
        void WriteField(FormatFieldPair pair, PrimaryKey key, DateTime value);
        void WriteField(int formatNumber, string fieldName, int recordNumber, string value);
        void WriteField(FormatFieldPair pair, int recordNumber, bool value);

        void EvaluateRecord(string formatName, int recordNumber);
        void EvaluateRecord(int formatNumber, int recordNumber);
        void UpdateRecord(int formatNumber, int recordNumber);
    }

    public interface IPlanningBoard
    {
        DateTime TerminatorTime { get; set; }
        DateTimeSpan ScheduleHorizon { get; }

        int GetResourceNumber(string resourceName);
        bool PutOperationOnResource(int recordNumber, int resourceNumber, DateTime time);
        OperationTimes? TestOperationOnResource(int recordNumber, int resourceNumber, DateTime time);
        void UnallocateOperation(int recordNumber, OperationSelection selection);
        void UnallocateAll(DateTime from, DateTime to, OperationReferencePoint referencePoint);
        void RecalculateOperationTimes(int resourceNumber);
        void SetOperationLocateState(int recordNumber, bool state);
        void SetLocateState(bool state);
        CalendarState? GetCurrentCalendarState(int resourceNumber, DateTime time);
        CalendarStateChange? GetNextCalendarState(int resourceNumber, DateTime time);
    }
}
