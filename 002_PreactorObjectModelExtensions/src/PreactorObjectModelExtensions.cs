/*
 * Builds operation records for an order from matching product records, reads one field's string
 * value from every record of a format, and finds operations by order number or by resource. The
 * two finders share GetMatchingCollection, which collects matching record numbers through repeated
 * forward searches and then turns each number into a typed record with the function it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Preactor.ObjectModel;
using Preactor.ObjectModel.BaseTypes;
using Preactor.ObjectModel.Entities;
using Preactor.ObjectModel.Interfaces;

namespace Preactor.ObjectModelExtensions
{
    public static class PreactorObjectModelExtensions
    {
        /// <summary>
        ///     Create Order
        /// </summary>
        /// <param name="preactorObjectModel">the preactor object model</param>
        /// <param name="partNumber">the part number from the system to base the order on</param>
        /// <param name="orderNumber">the order number being created</param>
        /// <returns>List of operation record created</returns>
        public static List<int> CreateOrderFromProduct(this PreactorObjectModel preactorObjectModel, string partNumber, string orderNumber)
        {
            IPreactor preactor = preactorObjectModel.Preactor;
            int operationFormatNumber = preactorObjectModel.GetFormatNumber<IOperation>();

            // The product records are sorted by OperationNumber, so operations are created in
            // routing order. The query is deferred, so both Any and the loop below run it.
            IOrderedEnumerable<IProduct> operations =
                from x in preactorObjectModel.GetAllRecords<IProduct>()
                where x.GetFieldValue<string>("Part No.") == partNumber
                orderby x.OperationNumber
                select x;

            // An unknown part number throws before any record is created, so no partial order is
            // left behind.
            if (!operations.Any())
               throw new ArgumentException($"The part number: '{partNumber}' does not exist in the Products database. \n Check spelling.");

            var createdOperations = new List<int>();
            foreach (IProduct product in operations)
            {
                // Each product record yields one new operation record, and its record number is
                // what the method returns in the list.
                int index = preactor.CreateRecord(operationFormatNumber);
                IOperation operation = preactorObjectModel.GetRecord<IOperation>(index);

                // When the product's ParentPart is "PARENT", the literal "PARENT" is written
                // instead of the order number.
                preactor.WriteField(operationFormatNumber, "Belongs to Order No.", index, (product.ParentPart == "PARENT") ? "PARENT" : orderNumber);
                operation.OrderNumber = orderNumber;
                operation.OperationNumber = product.OperationNumber;
                operation.PartNumber = product.GetFieldValue<string>("Part No.");

                // The routing step's name, process time type and batch time are copied onto the new
                // operation.
                operation.SetFieldValue("Operation Name", product.GetFieldValue<string>("Operation Name"));
                operation.SetFieldValue("Process Time Type", product.GetFieldValue<string>("Process Time Type"));
                // The TimeSpan is stored as fractional days, so a six-hour batch time is written
                // as 0.25.
                operation.SetFieldValue("Batch Time", product.GetFieldValue<TimeSpan>("Batch Time").TotalDays);

                // When no field carries this classification, the write is skipped.
                FormatFieldPair? classStr = preactor.FindFirstClassificationString( "MATERIAL CONTROL COMPLETE");
                if (classStr != null)
                    preactor.WriteField(classStr.Value, index, true);

                // Evaluation runs only after all fields of the new record are written.
                preactor.EvaluateRecord(operationFormatNumber, index);
                createdOperations.Add(index);
            }
            return createdOperations;
        }

        /// <summary>
        ///     Get all string values of specified field in specified format
        /// </summary>
        /// <param name="preactorObjectModel"></param>
        /// <param name="formatFieldPair">format and field locator</param>
        public static IEnumerable<string> GetAllStringValues(this PreactorObjectModel preactorObjectModel, FormatFieldPair formatFieldPair)
        {
            var values = new List<string>();
            // Record numbers run from 1 to the count inclusive, giving one value per record in
            // record order. A count of zero gives an empty list.
            int numberOfRecordsInFormat = preactorObjectModel.Preactor.RecordCount(formatFieldPair.FormatNumber);
            for (int i = 1; i <= numberOfRecordsInFormat; i++)
                values.Add(preactorObjectModel.Preactor.ReadFieldString(formatFieldPair, i));
            return values;
        }

        /// <summary>
        ///     Returns a list of operations belonging to the specified order.
        /// </summary>
        public static List<T> GetOperationsInOrder<T>(this PreactorObjectModel preactorObjectModel, string orderNumber)
            where T : class, IOperation
        {
            // The field that backs the OrderNumber property is the column that the search matches
            // against.
            FormatFieldPair operationsFormat = preactorObjectModel.GetFormatFieldPair<IOperation>(x => x.OrderNumber);
            return GetMatchingCollection(preactorObjectModel, operationsFormat, orderNumber, GetOperation<T>);
        }

        /// <summary>
        ///     Returns a list of operations attached to a resource.
        /// </summary>
        public static IEnumerable<T> GetOperationsOnResource<T>(this PreactorObjectModel preactorObjectModel, string resourceName)
            where T : class, IOperation
        {
            FormatFieldPair operationsFormat = preactorObjectModel.GetFormatFieldPair<IOperation>(x => x.ResourceName);
            // Results are ordered by SetupStartTime. The ordering is deferred until the result is
            // enumerated.
            return GetMatchingCollection(preactorObjectModel, operationsFormat, resourceName, GetOperation<T>).OrderBy(i => i.SetupStartTime);
        }

        /// <summary>
        /// Each search is given the previous hit as its starting point. The loop stops when a
        /// search returns zero or less, and that final value is appended before the loop can stop.
        /// For hits at records 3 and 7 followed by 0, indexes becomes [3, 7, 0] and then [3, 7].
        /// </summary>
        private static List<T> GetMatchingCollection<T>(this PreactorObjectModel preactorObjectModel, FormatFieldPair formatFieldPair, string fieldValue, Func<PreactorObjectModel, int, T> func)
            where T : IPreactorRecord
        {
            var index = 0;
            var indexes = new List<int>();
            var operations = new List<T>();

            int formatNumber = formatFieldPair.FormatNumber;
            int fieldNumber = formatFieldPair.FieldNumber;

            index = preactorObjectModel.Preactor.FindMatchingRecord(formatNumber, fieldNumber, index, fieldValue, SearchDirection.SearchForward);
            // When there is no first match, the result is an empty list.
            if (index <= 0) return operations;

            indexes.Add(index);
            while (index > 0)
            {
                index = preactorObjectModel.Preactor.FindMatchingRecord(formatNumber, fieldNumber, index, fieldValue, SearchDirection.SearchForward);
                indexes.Add(index);
            }
            // Drops the non-positive value that ended the loop.
            indexes.RemoveAt(indexes.Count - 1);
            // For GetOperation, a record that is not a T becomes null, because of the as cast.
            operations.AddRange(indexes.Select(r => func(preactorObjectModel, r)));

            return operations;
        }

        private static T GetOperation<T>(this PreactorObjectModel preactorObjectModel, int recordNumber)
            where T : class, IOperation =>
            preactorObjectModel.GetRecord<IOperation>(recordNumber) as T;

        private static T GetResource<T>(this PreactorObjectModel preactorObjectModel, int recordNumber)
            where T : class, IResource =>
            preactorObjectModel.GetRecord<IResource>(recordNumber) as T;

        private static DateTime GetSetupStartTime<T>(T op) where T : class, IOperation
        {
            return op.SetupStartTime;
        }
    }
}
