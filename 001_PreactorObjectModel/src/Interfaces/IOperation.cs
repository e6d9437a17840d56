using System;

namespace Preactor.ObjectModel.Interfaces
{
    /// <summary>
    /// Defines the contract for the attributes of a Preactor Operation. 
    /// This contract can be extended by a consumer, by inheriting this interface and adding more attributes to it.
    /// As a prerequisite for using the methods exposed by this interface, PreactorObjectModel has to be loaded first. 
    /// (Refer: Class: 'PreactorObjectModel' and interface 'IOperation' and method 'LoadPreactorObject')
    /// </summary>
    public interface IOperation : IPreactorRecord
    {
        #region properties

        string OrderNumber { get; set; }

        string PartNumber { get; set; }

        int OperationNumber { get; set; }
        
        DateTime SetupStartTime { get; set; }
        
        DateTime StartTime { get; set; }

        DateTime EndTime { get; set; }

        string ResourceName { get; set; }

        double Quantity { get; set; }

        int LotNumber { get; set; }

        bool IsLocked { get; set; }

        TimeSpan TotalProcessTime { get; set; }

        bool IsDisabled { get; set; }

        DateTime EarliestStartDate { get; set; }

        string Customer { get; set; }

        int Priority { get; set; }

        TimeSpan DeliveryBuffer { get; set; }

        bool IsTimePerBatch { get; set; }

        TimeSpan ProcessTime { get; set; }

        int MidBatchQuantity { get; set; }

        DateTime MidBatchTime { get; set; }

        TimeSpan EffectiveOperationTime { get; set; }
        
        double LotSize { get; set; }

        bool IsSequencingEnabled { get; set; }

        bool IsMaterialComplete { get; set; }

        bool IsMaterialShortage { get; set; }

        bool IsMaterialOverSupply { get; set; }

        string DemandStatus { get; set; }

        DateTime SupplyDate { get; set; }

        DateTime DemandDate { get; set; }

        DateTime ActualEarliestStartDate { get; set; }

        DateTime ActualDueDate { get; set; }

        /// <summary>
        /// Read-only, unlike the other properties, so it has no setter to map.
        /// </summary>
        bool IsScheduled {get;} 

        #endregion properties

        #region Methods

        /// <summary>
        /// Returns a bool so the caller can see whether the placement on that resource at that time
        /// succeeded.
        /// </summary>
        bool Schedule(string resourceName, DateTime dateTime);

        void Unschedule();

        #endregion Methods

    }
}
