/*
 * Refreshes each record in a sequence and returns the records in a new list. A null sequence
 * throws.
 */
using System;
using System.Collections.Generic;
using Preactor.ObjectModel.Interfaces;

namespace Preactor.ObjectModelExtensions
{
    public static class RecordExtensions
    {
        /// <summary>
        ///     Refreshes a collection of records using the source linq data
        /// </summary>
        public static IEnumerable<T> Refresh<T>(this IEnumerable<T> records)
            where T : IPreactorRecord
        {
            if (records != null)
            {
                // The list is filled eagerly, so every record is refreshed before the method
                // returns rather than when the result is enumerated.
                var list = new List<T>();

                foreach (T record in records)
                {
                    record.Refresh();
                    list.Add(record);
                }
                return list;
            }

            throw new NullReferenceException("The record collection is null");
        }
    }
}
