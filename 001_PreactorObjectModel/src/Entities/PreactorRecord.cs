/*
 * Base for a record of a Preactor format, identified by its primary key and tied to one object
 * model. The format name is resolved from the runtime type once, at construction, while the format
 * number and record number are looked up from the scheduler on every access. GetValue and SetValue
 * serve mapped properties and take the format-field pair from the model's per-type definitions;
 * GetFieldValue and SetFieldValue instead resolve a field by name on each call. Reads and writes
 * then dispatch on the CLR type name to the scheduler's typed calls, and matrix fields are read
 * cell by cell into rows.
 */
using System;
using System.Collections.Generic;
using Preactor.ObjectModel.Attributes;
using Preactor.ObjectModel.Interfaces;

namespace Preactor.ObjectModel.Entities
{
    public abstract class PreactorRecord : IPreactorRecord
    {
        protected PreactorRecord(PrimaryKey id, PreactorObjectModel preactorObjectModel)
        {
            ThisType = GetType();
            Id = id;
            PreactorObjectModel = preactorObjectModel;
            // The format lookup needs ThisType and the model, so they are set first; subclass
            // constructors run after this and can rely on FormatName.
            FormatName = PreactorObjectModel.GetFormatNameForType(ThisType);
        }

        public string FormatName { get; private set; }

        public int FormatNumber
        {
            get { return PreactorObjectModel.Preactor.GetFormatNumber(FormatName); }
        }

        [PreactorField("PRIMARY KEY", FieldDeclarationType.FieldClassification, isRefreshable: false)]
        public PrimaryKey Id { get; private set; }

        public PreactorObjectModel PreactorObjectModel { get; private set; }

        public int RecordNumber
        {
            get { return PreactorObjectModel.Preactor.GetRecordNumber(FormatName, Id); }
        }

        private Type ThisType { get; set; }

        private event EventHandler Deleted;

        public virtual void Delete()
        {
            // The model removes the record first, and the Deleted event is raised only if that
            // call returns without throwing.
            PreactorObjectModel.DeleteRecord(this);
            OnDeleted(RecordEventArgs.Empty);
        }

        /// <summary>
        /// Fields are read from the scheduler on each access, so a record holds nothing to re-read
        /// unless it overrides this.
        /// </summary>
        public virtual void Refresh()
        {
        }

        public void SetValue(string propertyName, object value)
        {
            var property = ThisType.GetProperty(propertyName);

            // The name must be among the model's mapped fields for this type and also a real
            // property, or ArgumentException is thrown before anything is written.
            if (!PreactorObjectModel.TypePreactorFields[ThisType].Contains(propertyName))
                throw new ArgumentException(string.Format("The propertyName: '{0}' is not defined in the Preactor Object Model.", propertyName));

            if (property == null)
                throw new ArgumentException(string.Format("The propertyName: '{0}' specified does not exist in: {1}",
                    propertyName, ThisType.FullName));

            FormatFieldPair formatFieldPair = PreactorObjectModel.FormatFieldPairDefinitions[ThisType][propertyName];

            SetPropertyValue(formatFieldPair, value);
        }

        public void SetFieldValue<T>(string fieldName, T value)
        {
            // The name is resolved through the scheduler's format, so this works for fields that
            // have no mapped property; an unknown name throws.
            int fieldNumber = GetPreactorFieldNumber(fieldName);

            var ffPair = new FormatFieldPair(FormatNumber, fieldNumber);
            SetPropertyValue(ffPair, value);
        }

        /// <summary>
        /// Builds one inner list per row with 1-based indices: with X = 3 and Y = 2 it reads cells
        /// (1,1), (2,1), (3,1), then (1,2), (2,2), (3,2). If Y is zero the outer list is empty; if
        /// only X is zero there are Y empty rows.
        /// </summary>
        protected List<List<T>> ReadMatrixFieldString<T>(FormatFieldPair formatFieldPair)
        {
            var matrixDimensions = PreactorObjectModel.Preactor.MatrixFieldSize(formatFieldPair, RecordNumber);
            var outerList = new List<List<T>>();

            for (var yy = 1; yy <= matrixDimensions.Y; yy++)
            {
                var innerList = new List<T>();
                for (var xx = 1; xx <= matrixDimensions.X; xx++)
                {
                    innerList.Add(GetMatrixFieldValue<T>(formatFieldPair, xx, yy));
                }
                outerList.Add(innerList);
            }
            return outerList;
        }


        /// <summary>
        /// Only string, int, bool and double cells are supported; any other T throws
        /// ArgumentException.
        /// </summary>
        private T GetMatrixFieldValue<T>(FormatFieldPair formatFieldPair, int x, int y)
        {
            Type type = typeof (T);

            if (type == typeof (string))
            {
                return (T) (object) PreactorObjectModel.Preactor.ReadFieldString(formatFieldPair, Id, x, y);
            }

            if (type == typeof (int))
            {
                return (T) (object) PreactorObjectModel.Preactor.ReadFieldInt(formatFieldPair, Id, x, y);
            }

            if (type == typeof (bool))
            {
                return (T) (object) PreactorObjectModel.Preactor.ReadFieldBool(formatFieldPair, Id, x, y);
            }

            if (type == typeof (double))
            {
                return (T) (object) PreactorObjectModel.Preactor.ReadFieldDouble(formatFieldPair, Id, x, y);
            }

            throw new ArgumentException(string.Format(
                "No record was found fore format field pair: {0} and record number: {1}",
                formatFieldPair,
                RecordNumber));
        }

        /// <summary>
        /// Matches on the full CLR type name, and an unlisted type yields null.
        /// </summary>
        private object GetPreactorValue(string propertyTypeFullName, FormatFieldPair formatFieldPair)
        {
            var preactor = PreactorObjectModel.Preactor;
            object result = null;

            switch (propertyTypeFullName)
            {
                case "System.String":
                    result = preactor.ReadFieldString(formatFieldPair, Id);
                    break;
                case "System.Int32":
                    result = preactor.ReadFieldInt(formatFieldPair, Id);
                    break;
                case "System.DateTime":
                    result = preactor.ReadFieldDateTime(formatFieldPair, Id);
                    break;
                case "System.Boolean":
                    result = preactor.ReadFieldBool(formatFieldPair, Id);
                    break;
                case "System.Double":
                    result = preactor.ReadFieldDouble(formatFieldPair, Id);
                    break;
                case "System.TimeSpan":
                    // Durations are stored as days, so a stored 0.25 reads back as six hours.
                    result = TimeSpan.FromDays(preactor.ReadFieldDouble(formatFieldPair, Id));
                    break;
                case "Preactor.PrimaryKey":
                    result = new PrimaryKey(preactor.ReadFieldDouble(formatFieldPair, Id));
                    break;
            }
            return result;
        }

        private int GetPreactorFieldNumber(string fieldName)
        {
            var fieldNumber = PreactorObjectModel.Preactor.GetFieldNumber(FormatName, fieldName);

            // A field number of zero is treated as the field not existing in the format.
            if (fieldNumber == 0)
                throw new ArgumentException(string.Format("The field Name: {0}, is not defined in the format: {1}",
                    fieldName,
                    FormatName));

            return fieldNumber;
        }

        public T GetFieldValue<T>(string fieldName)
        {
            int fieldNumber = GetPreactorFieldNumber(fieldName);

            var ffPair = new FormatFieldPair(FormatNumber, fieldNumber);

            // Uses the same type-name dispatch as GetValue, then casts the boxed result to T.
            return (T) GetPreactorValue(typeof (T).FullName, ffPair);
        }

        public object GetValue(string propertyName)
        {
            var property = ThisType.GetProperty(propertyName);
            FormatFieldPair formatFieldPair = PreactorObjectModel.FormatFieldPairDefinitions[ThisType][propertyName];
            // The property's declared type, not any stored value, picks the typed read, so a
            // string property always calls ReadFieldString.
            return GetPreactorValue(property.PropertyType.FullName, formatFieldPair);
        }

        private void OnDeleted(EventArgs e)
        {
            // Copying the handler to a local keeps a subscriber removed between the check and the
            // call from causing a null invocation.
            var handler = Deleted;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void SetPropertyValue(FormatFieldPair formatFieldPair, object value)
        {
            // The runtime type of value picks the write, so value must not be null, and a boxed
            // int takes the int write even on a double field.
            switch (value.GetType().FullName)
            {
                case "System.Int32":
                    PreactorObjectModel.Preactor.WriteField(formatFieldPair, Id, (int) value);
                    break;
                case "System.Boolean":
                    PreactorObjectModel.Preactor.WriteField(formatFieldPair, Id, (bool) value);
                    break;
                case "System.Double":
                    PreactorObjectModel.Preactor.WriteField(formatFieldPair, Id, (double) value);
                    break;
                case "System.String":
                    PreactorObjectModel.Preactor.WriteField(formatFieldPair, Id, (string) value);
                    break;
                case "System.DateTime":
                    PreactorObjectModel.Preactor.WriteField(formatFieldPair, Id, (DateTime) value);
                    break;
                case "System.TimeSpan":
                    var timeSpan = (TimeSpan) value;
                    // Durations are written as total days, so 12 hours becomes 0.5, matching the
                    // read side.
                    PreactorObjectModel.Preactor.WriteField(formatFieldPair, Id, timeSpan.TotalDays);
                    break;
                default:
                    // Any other type, PrimaryKey included, is rejected here.
                    throw new ArgumentException(string.Format("The value type: {0}, cannot be written to the format field pair: {1}",
                        value.GetType().FullName, formatFieldPair));
            }
        }
    }
}
