// Stand-in for the scheduler's interop assembly (the host program that loads these libraries
// can't be had here): its database, read from one plain configuration file (PreactorDatabase.txt
// beside this file) and held in memory, and the factory that hands it to the libraries.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Preactor.Interop.PreactorObject;

namespace Preactor.Interop.PreactorObject
{
    /// <summary>
    /// Formats and fields are numbered from 1 in file order, records from 1 to the count. The
    /// first field of each format holds the record's key.
    /// </summary>
    public class PreactorObj : IPreactor
    {
        private readonly List<Format> formats = new List<Format>();

        /// <summary>
        /// A line "[Name]" starts a format; each line after it is a field, written as
        /// "name | classification | default", the last two where it has them. Lines starting
        /// with # are comments.
        /// </summary>
        public PreactorObj(string configurationFile)
        {
            foreach (string line in File.ReadAllLines(configurationFile).Select(text => text.Trim()))
            {
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (line.StartsWith("["))
                    formats.Add(new Format(line.Trim('[', ']')));
                else
                    formats.Last().Fields.Add(line.Split('|').Select(part => part.Trim()).ToArray());
            }
            PlanningBoard = new PlanningBoard(this);
        }

        public PlanningBoard PlanningBoard { get; }

        IPlanningBoard IPreactor.PlanningBoard => PlanningBoard;

        public int GetFormatNumber(string formatName) => formats.FindIndex(format => format.Name == formatName) + 1;

        public string GetFormatName(int formatNumber) => formats[formatNumber - 1].Name;

        /// <summary>
        /// Gives 0 for a field or format that is not there.
        /// </summary>
        public int GetFieldNumber(int formatNumber, string fieldName) =>
            (formats.ElementAtOrDefault(formatNumber - 1)?.Fields.FindIndex(field => field[0] == fieldName) ?? -1) + 1;

        public int GetFieldNumber(string formatName, string fieldName) => GetFieldNumber(GetFormatNumber(formatName), fieldName);

        public IEnumerable<FormatFieldPair> FindClassificationString(string classification) =>
            from format in Enumerable.Range(1, formats.Count)
            from field in Enumerable.Range(1, formats[format - 1].Fields.Count)
            where Part(formats[format - 1].Fields[field - 1], 1) == classification
            select new FormatFieldPair(format, field);

        public FormatFieldPair? FindFirstClassificationString(string classification) =>
            FindClassificationString(classification).Cast<FormatFieldPair?>().FirstOrDefault();

        public int RecordCount(int formatNumber) => formats[formatNumber - 1].Records.Count;

        public int CreateRecord(string formatName) => CreateRecord(GetFormatNumber(formatName));

        /// <summary>
        /// Appends a record with the format's next key and its fields' defaults.
        /// </summary>
        public int CreateRecord(int formatNumber)
        {
            Format format = formats[formatNumber - 1];
            var record = new Dictionary<(int, int, int), object>();
            for (int field = 1; field <= format.Fields.Count; field++)
                record[(field, 0, 0)] = Part(format.Fields[field - 1], 2);
            record[(1, 0, 0)] = ++format.LastKey;
            format.Records.Add(record);
            return format.Records.Count;
        }

        /// <summary>
        /// The records after it move down one.
        /// </summary>
        public void DeleteRecord(string formatName, int recordNumber) =>
            formats[GetFormatNumber(formatName) - 1].Records.RemoveAt(recordNumber - 1);

        public int GetRecordNumber(string formatName, PrimaryKey key) => Number(GetFormatNumber(formatName), key);

        /// <summary>
        /// The first record after the start (from the first with First) whose field reads as the
        /// value, else -1.
        /// </summary>
        public int FindMatchingRecord(FormatFieldPair pair, int start, string value, SearchDirection direction)
        {
            for (int record = direction == SearchDirection.First ? 1 : start + 1; record <= RecordCount(pair.FormatNumber); record++)
                if (Read<string>(pair, record) == value)
                    return record;
            return -1;
        }

        public int FindMatchingRecord(int formatNumber, int fieldNumber, int start, string value, SearchDirection direction) =>
            FindMatchingRecord(new FormatFieldPair(formatNumber, fieldNumber), start, value, direction);

        public MatrixDimensions MatrixFieldSize(FormatFieldPair pair, int recordNumber)
        {
            var cells = Record(pair, recordNumber).Keys.Where(cell => cell.Item1 == pair.FieldNumber).ToList();
            return new MatrixDimensions(cells.Max(cell => cell.Item2), cells.Max(cell => cell.Item3));
        }

        /// <summary>
        /// Fills one cell of a grid field, counted from 1. For the example and tests: in the host,
        /// its users fill the grids.
        /// </summary>
        public void SetMatrixCell(FormatFieldPair pair, int recordNumber, int x, int y, string value) =>
            Record(pair, recordNumber)[(pair.FieldNumber, x, y)] = value;

        public string ReadFieldString(FormatFieldPair pair, PrimaryKey key) => Read<string>(pair, Number(pair.FormatNumber, key));
        public string ReadFieldString(FormatFieldPair pair, int recordNumber) => Read<string>(pair, recordNumber);
        public string ReadFieldString(FormatFieldPair pair, PrimaryKey key, int x, int y) => Read<string>(pair, Number(pair.FormatNumber, key), x, y);
        public int ReadFieldInt(FormatFieldPair pair, PrimaryKey key) => Read<int>(pair, Number(pair.FormatNumber, key));
        public int ReadFieldInt(FormatFieldPair pair, int recordNumber) => Read<int>(pair, recordNumber);
        public int ReadFieldInt(FormatFieldPair pair, PrimaryKey key, int x, int y) => Read<int>(pair, Number(pair.FormatNumber, key), x, y);
        public double ReadFieldDouble(FormatFieldPair pair, PrimaryKey key) => Read<double>(pair, Number(pair.FormatNumber, key));
        public double ReadFieldDouble(FormatFieldPair pair, PrimaryKey key, int x, int y) => Read<double>(pair, Number(pair.FormatNumber, key), x, y);
        public bool ReadFieldBool(FormatFieldPair pair, PrimaryKey key) => Read<bool>(pair, Number(pair.FormatNumber, key));
        public bool ReadFieldBool(FormatFieldPair pair, PrimaryKey key, int x, int y) => Read<bool>(pair, Number(pair.FormatNumber, key), x, y);
        public DateTime ReadFieldDateTime(FormatFieldPair pair, PrimaryKey key) => Read<DateTime>(pair, Number(pair.FormatNumber, key));

        public void WriteField(FormatFieldPair pair, PrimaryKey key, int value) => Write(pair, Number(pair.FormatNumber, key), value);
        public void WriteField(FormatFieldPair pair, PrimaryKey key, bool value) => Write(pair, Number(pair.FormatNumber, key), value);
        public void WriteField(FormatFieldPair pair, PrimaryKey key, double value) => Write(pair, Number(pair.FormatNumber, key), value);
        public void WriteField(FormatFieldPair pair, PrimaryKey key, string value) => Write(pair, Number(pair.FormatNumber, key), value);
        public void WriteField(FormatFieldPair pair, PrimaryKey key, DateTime value) => Write(pair, Number(pair.FormatNumber, key), value);
        public void WriteField(int formatNumber, string fieldName, int recordNumber, string value) => Write(Named(formatNumber, fieldName), recordNumber, value);
        public void WriteField(FormatFieldPair pair, int recordNumber, bool value) => Write(pair, recordNumber, value);

        public void EvaluateRecord(string formatName, int recordNumber) => EvaluateRecord(GetFormatNumber(formatName), recordNumber);

        /// <summary>
        /// Sets an operation's length (TOTAL PROCESS TIME, in days) to its "Batch Time" when it is
        /// "Time Per Batch", else to PROCESS TIME times QUANTITY. Other formats have nothing to
        /// evaluate.
        /// </summary>
        public void EvaluateRecord(int formatNumber, int recordNumber)
        {
            if (formatNumber != Classified("JOBSRESOURCEFIELD").FormatNumber)
                return;
            double days = Read<string>(Named(formatNumber, "Process Time Type"), recordNumber) == "Time Per Batch"
                ? Read<double>(Named(formatNumber, "Batch Time"), recordNumber)
                : Read<double>(Classified("PROCESS TIME"), recordNumber) * Read<double>(Classified("QUANTITY"), recordNumber);
            Write(Classified("TOTAL PROCESS TIME"), recordNumber, days);
        }

        /// <summary>
        /// Every write is already held, and nothing is evaluated.
        /// </summary>
        public void UpdateRecord(int formatNumber, int recordNumber)
        {
        }

        internal FormatFieldPair Classified(string classification) => FindFirstClassificationString(classification).Value;

        internal FormatFieldPair Named(int formatNumber, string fieldName) => new FormatFieldPair(formatNumber, GetFieldNumber(formatNumber, fieldName));

        /// <summary>
        /// The stored value as the asked type, or the type's empty value ("", 0, false,
        /// DateTime.MinValue) where nothing is stored.
        /// </summary>
        internal T Read<T>(FormatFieldPair pair, int recordNumber, int x = 0, int y = 0)
        {
            Record(pair, recordNumber).TryGetValue((pair.FieldNumber, x, y), out object value);
            if (value == null)
                return typeof(T) == typeof(string) ? (T)(object)string.Empty : default(T);
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        internal void Write(FormatFieldPair pair, int recordNumber, object value) =>
            Record(pair, recordNumber)[(pair.FieldNumber, 0, 0)] = value;

        private static string Part(string[] field, int index) =>
            index < field.Length && field[index].Length > 0 ? field[index] : null;

        private int Number(int formatNumber, PrimaryKey key) =>
            FindMatchingRecord(formatNumber, 1, 0, key.Value.ToString(CultureInfo.InvariantCulture), SearchDirection.First);

        private Dictionary<(int, int, int), object> Record(FormatFieldPair pair, int recordNumber) =>
            formats[pair.FormatNumber - 1].Records[recordNumber - 1];

        private class Format
        {
            public Format(string name)
            {
                Name = name;
            }

            public string Name { get; }
            public List<string[]> Fields { get; } = new List<string[]>();
            public List<Dictionary<(int, int, int), object>> Records { get; } = new List<Dictionary<(int, int, int), object>>();
            public int LastKey { get; set; }
        }
    }
}

namespace Preactor
{
    public static class PreactorFactory
    {
        public static IPreactor CreatePreactorObject(PreactorObj preactorObject) => preactorObject;
    }
}
