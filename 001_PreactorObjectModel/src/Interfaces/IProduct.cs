/*
 * Adds the product-specific fields to the common record contract: operation number, parent part,
 * maximum operation span and slack time.
 */
using System;

namespace Preactor.ObjectModel.Interfaces
{
    public interface IProduct : IPreactorRecord
    {
        #region properties

        int OperationNumber { get; set; }

        string ParentPart { get; set; }

        double MaximumOperationSpan { get; set; }

        TimeSpan SlackTime { get; set; }

        #endregion properties
    }
}
