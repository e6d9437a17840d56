/*
 * Operation maps one record of the "Orders" format onto typed properties, each reading and writing
 * its value through the inherited GetValue and SetValue under a string key equal to the property's
 * own name. The PreactorField attributes carry a separate format field name for each property.
 * Above the field mappings sit three behaviours. IsScheduled derives scheduling state from
 * ResourceName. Schedule and Unschedule drive the planning board through the shared
 * PreactorObjectModel. The Scheduled and Unscheduled events are raised only after those calls
 * succeed, or after the resource really reads as unassigned.
 */
namespace Preactor.ObjectModel.BaseTypes
{
    using System;
    using ObjectModel.Attributes;
    using ObjectModel.Entities;
    using Interfaces;

    /// <summary>
    /// An implementation of the operation format.
    /// </summary>
    [PreactorFormat("Orders")]
    public class Operation : PreactorRecord, IOperation
    {
        /// <summary>
        /// The order number.
        /// </summary>
        [PreactorField("MATERIAL CONTROL ORDER NO", FieldDeclarationType.FieldClassification)]
        public string OrderNumber
        {
            get
            {
                // The key "OrderNumber" is the property name, not the "MATERIAL CONTROL ORDER NO"
                // name in the attribute. Every property in this class follows that pattern, so
                // renaming a property means editing its key string as well.
                return (string)this.GetValue("OrderNumber");
            }

            set
            {
                // The setter must use exactly the same key string as the getter, or a value
                // written here will never be read back.
                this.SetValue("OrderNumber", value);
            }
        }

        /// <summary>
        /// Gets or sets the Part Number.
        /// </summary>
        /// <value>The Part Number.</value>
        [PreactorField("MATERIAL CONTROL PART NO", FieldDeclarationType.FieldClassification)]
        public string PartNumber
        {
            get
            {
                return (string)this.GetValue("PartNumber");
            }

            set
            {
                this.SetValue("PartNumber", value);
            }
        }

        /// <summary>
        /// Gets or sets the Operation Number.
        /// </summary>
        /// <value>The Operation Number.</value>
        [PreactorField("MATERIAL CONTROL OP NO", FieldDeclarationType.FieldClassification)]
        public int OperationNumber
        {
            get
            {
                // The explicit cast assumes GetValue yields an int for this key. Each typed
                // property below makes the same assumption for its own type.
                return (int)this.GetValue("OperationNumber");
            }

            set
            {
                this.SetValue("OperationNumber", value);
            }
        }

        /// <summary>
        /// Gets or sets the Setup Start Time.
        /// </summary>
        /// <value>The Setup Start Time.</value>
        [PreactorField("LAUNCH TIME", FieldDeclarationType.FieldClassification)]
        public DateTime SetupStartTime
        {
            get
            {
                // SetupStartTime is mapped to the "LAUNCH TIME" field, so its property name and
                // field name do not match.
                return (DateTime)this.GetValue("SetupStartTime");
            }

            set
            {
                this.SetValue("SetupStartTime", value);
            }
        }

        /// <summary>
        /// Gets or sets the Start Time.
        /// </summary>
        /// <value>The Start Time.</value>
        [PreactorField("START TIME", FieldDeclarationType.FieldClassification)]
        public DateTime StartTime
        {
            get
            {
                return (DateTime)this.GetValue("StartTime");
            }

            set
            {
                this.SetValue("StartTime", value);
            }
        }

        /// <summary>
        /// Gets or sets the End Time.
        /// </summary>
        /// <value>The End Time.</value>
        [PreactorField("END TIME", FieldDeclarationType.FieldClassification)]
        public DateTime EndTime
        {
            get
            {
                return (DateTime)this.GetValue("EndTime");
            }

            set
            {
                this.SetValue("EndTime", value);
            }
        }

        /// <summary>
        /// Gets or sets the ResourceName.
        /// </summary>
        /// <value>The ResourceName.</value>
        [PreactorField("JOBSRESOURCEFIELD", FieldDeclarationType.FieldClassification)]
        public string ResourceName
        {
            get
            {
                // IsScheduled is computed from this value alone, so whatever is stored here
                // decides both that property and whether Unschedule raises its event.
                return (string)this.GetValue("ResourceName");
            }

            set
            {
                this.SetValue("ResourceName", value);
            }
        }

        /// <summary>
        /// Gets or sets the Quantity.
        /// </summary>
        /// <value>The Quantity.</value>
        [PreactorField("QUANTITY", FieldDeclarationType.FieldClassification)]
        public double Quantity
        {
            get
            {
                // Quantity is read as a double, while LotNumber below is an int and LotSize
                // further down is a separate double.
                return (double)this.GetValue("Quantity");
            }

            set
            {
                this.SetValue("Quantity", value);
            }
        }

        /// <summary>
        /// Gets or sets the Lot Number.
        /// </summary>
        /// <value>The Lot Number.</value>
        [PreactorField("LOT NUMBER", FieldDeclarationType.FieldClassification)]
        public int LotNumber
        {
            get
            {
                return (int)this.GetValue("LotNumber");
            }

            set
            {
                this.SetValue("LotNumber", value);
            }
        }

        /// <summary>
        /// Unschedule checks this flag first and does nothing at all while it is true: no
        /// unallocation and no event.
        /// </summary>
        [PreactorField("SEQUENCE LOCK", FieldDeclarationType.FieldClassification)]
        public Boolean IsLocked
        {
            get
            {
                return (Boolean)this.GetValue("IsLocked");
            }

            set
            {
                this.SetValue("IsLocked", value);
            }
        }

        /// <summary>
        /// TotalProcessTime is a separate field from ProcessTime and EffectiveOperationTime below.
        /// All three are read as TimeSpan.
        /// </summary>
        [PreactorField("TOTAL PROCESS TIME", FieldDeclarationType.FieldClassification)]
        public TimeSpan TotalProcessTime
        {
            get
            {
                return (TimeSpan)this.GetValue("TotalProcessTime");
            }

            set
            {
                this.SetValue("TotalProcessTime", value);
            }
        }

        [PreactorField("DISABLE OPERATION", FieldDeclarationType.FieldClassification)]
        public Boolean IsDisabled
        {
            get
            {
                return (Boolean)this.GetValue("IsDisabled");
            }

            set
            {
                this.SetValue("IsDisabled", value);
            }
        }

        /// <summary>
        /// This property maps "DEMAND RANKING DATE", while ActualEarliestStartDate further down
        /// maps "EARLIEST START"; the two names are easy to confuse.
        /// </summary>
        [PreactorField("DEMAND RANKING DATE", FieldDeclarationType.FieldClassification)]
        public DateTime EarliestStartDate
        {
            get
            {
                return (DateTime)this.GetValue("EarliestStartDate");
            }

            set
            {
                this.SetValue("EarliestStartDate", value);
            }
        }

        /// <summary>
        /// Customer, like ResourceName, is bound to a field whose name begins with JOBS rather than
        /// to a plain column name.
        /// </summary>
        [PreactorField("JOBSCUSTOMERFIELD", FieldDeclarationType.FieldClassification)]
        public string Customer
        {
            get
            {
                return (string)this.GetValue("Customer");
            }

            set
            {
                this.SetValue("Customer", value);
            }
        }

        [PreactorField("PRIORITY", FieldDeclarationType.FieldClassification)]
        public int Priority
        {
            get
            {
                return (int)this.GetValue("Priority");
            }

            set
            {
                this.SetValue("Priority", value);
            }
        }

        [PreactorField("DELIVERY BUFFER", FieldDeclarationType.FieldClassification)]
        public TimeSpan DeliveryBuffer
        {
            get
            {
                return (TimeSpan)this.GetValue("DeliveryBuffer");
            }

            set
            {
                this.SetValue("DeliveryBuffer", value);
            }
        }

        /// <summary>
        /// IsTimePerBatch is a Boolean flag kept beside ProcessTime below.
        /// </summary>
        [PreactorField("TIME PER BATCH", FieldDeclarationType.FieldClassification)]
        public Boolean IsTimePerBatch
        {
            get
            {
                return (Boolean)this.GetValue("IsTimePerBatch");
            }

            set
            {
                this.SetValue("IsTimePerBatch", value);
            }
        }

        [PreactorField("PROCESS TIME", FieldDeclarationType.FieldClassification)]
        public TimeSpan ProcessTime
        {
            get
            {
                return (TimeSpan)this.GetValue("ProcessTime");
            }

            set
            {
                this.SetValue("ProcessTime", value);
            }
        }

        /// <summary>
        /// MidBatchQuantity is bound to "SEQ COMPLETED" and read as an int, unlike Quantity, which
        /// is a double.
        /// </summary>
        [PreactorField("SEQ COMPLETED", FieldDeclarationType.FieldClassification)]
        public int MidBatchQuantity
        {
            get
            {
                return (int)this.GetValue("MidBatchQuantity");
            }

            set
            {
                this.SetValue("MidBatchQuantity", value);
            }
        }

        /// <summary>
        /// MidBatchTime is bound to "SEQ REFERENCE TIME". It is one of three properties here backed
        /// by fields prefixed SEQ.
        /// </summary>
        [PreactorField("SEQ REFERENCE TIME", FieldDeclarationType.FieldClassification)]
        public DateTime MidBatchTime
        {
            get
            {
                return (DateTime)this.GetValue("MidBatchTime");
            }

            set
            {
                this.SetValue("MidBatchTime", value);
            }
        }

        [PreactorField("SEQ EFFECTIVE PROCESS TIME", FieldDeclarationType.FieldClassification)]
        public TimeSpan EffectiveOperationTime
        {
            get
            {
                return (TimeSpan)this.GetValue("EffectiveOperationTime");
            }

            set
            {
                this.SetValue("EffectiveOperationTime", value);
            }
        }

        /// <summary>
        /// LotSize maps "MAX LOT SIZE" and is distinct from LotNumber; one is a double size, the
        /// other an int number.
        /// </summary>
        [PreactorField("MAX LOT SIZE", FieldDeclarationType.FieldClassification)]
        public double LotSize
        {
            get
            {
                return (double)this.GetValue("LotSize");
            }

            set
            {
                this.SetValue("LotSize", value);
            }
        }

        /// <summary>
        /// The property name differs from the "AUTO SEQ RESTRICT" field name it is bound to. Keep
        /// the attribute string as it stands when editing.
        /// </summary>
        [PreactorField("AUTO SEQ RESTRICT", FieldDeclarationType.FieldClassification)]
        public Boolean IsSequencingEnabled
        {
            get
            {
                return (Boolean)this.GetValue("IsSequencingEnabled");
            }

            set
            {
                this.SetValue("IsSequencingEnabled", value);
            }
        }

        /// <summary>
        /// This is the first of three Boolean material flags: complete, shortage and over-supply.
        /// Each maps a different field.
        /// </summary>
        [PreactorField("MATERIAL CONTROL COMPLETE", FieldDeclarationType.FieldClassification)]
        public Boolean IsMaterialComplete
        {
            get
            {
                return (Boolean)this.GetValue("IsMaterialComplete");
            }

            set
            {
                this.SetValue("IsMaterialComplete", value);
            }
        }

        [PreactorField("SHORTAGES", FieldDeclarationType.FieldClassification)]
        public Boolean IsMaterialShortage
        {
            get
            {
                return (Boolean)this.GetValue("IsMaterialShortage");
            }

            set
            {
                this.SetValue("IsMaterialShortage", value);
            }
        }

        [PreactorField("OVER SUPPLIED", FieldDeclarationType.FieldClassification)]
        public Boolean IsMaterialOverSupply
        {
            get
            {
                return (Boolean)this.GetValue("IsMaterialOverSupply");
            }

            set
            {
                this.SetValue("IsMaterialOverSupply", value);
            }
        }

        /// <summary>
        /// DemandStatus holds the "MATERIAL CONTROL UPDATE" field as a string.
        /// </summary>
        [PreactorField("MATERIAL CONTROL UPDATE", FieldDeclarationType.FieldClassification)]
        public string DemandStatus
        {
            get
            {
                return (string)this.GetValue("DemandStatus");
            }

            set
            {
                this.SetValue("DemandStatus", value);
            }
        }

        [PreactorField("SUPPLY DATE", FieldDeclarationType.FieldClassification)]
        public DateTime SupplyDate
        {
            get
            {
                return (DateTime)this.GetValue("SupplyDate");
            }

            set
            {
                this.SetValue("SupplyDate", value);
            }
        }

        [PreactorField("DEMAND DATE", FieldDeclarationType.FieldClassification)]
        public DateTime DemandDate
        {
            get
            {
                return (DateTime)this.GetValue("DemandDate");
            }

            set
            {
                this.SetValue("DemandDate", value);
            }
        }

        /// <summary>
        /// This property maps "EARLIEST START"; compare EarliestStartDate above, which maps "DEMAND
        /// RANKING DATE".
        /// </summary>
        [PreactorField("EARLIEST START", FieldDeclarationType.FieldClassification)]
        public DateTime ActualEarliestStartDate
        {
            get
            {
                return (DateTime)this.GetValue("ActualEarliestStartDate");
            }

            set
            {
                this.SetValue("ActualEarliestStartDate", value);
            }
        }

        /// <summary>
        /// ActualDueDate maps the "DUE DATE" field, separately from DemandDate and SupplyDate
        /// above.
        /// </summary>
        [PreactorField("DUE DATE", FieldDeclarationType.FieldClassification)]
        public DateTime ActualDueDate
        {
            get
            {
                return (DateTime)this.GetValue("ActualDueDate");
            }

            set
            {
                this.SetValue("ActualDueDate", value);
            }
        }

        /// <summary>
        /// Gets a value that determines if the Operation has been scheduled.
        /// </summary>
        public Boolean IsScheduled
        {
            get
            {
                // Any value other than the exact text "Unspecified" counts as scheduled, including
                // null and the empty string. The comparison is ordinal and case-sensitive: "Lathe
                // 1" gives true, "Unspecified" gives false, and "unspecified" gives true.
                return this.ResourceName != "Unspecified";
            }
        }

        #region Event Handling

        /// <summary>
        /// Backing delegate for the Scheduled event; it stays null until a handler is added.
        /// </summary>
        private EventHandler<EventArgs> _scheduled;

        /// <summary>
        /// Backing delegate for the Unscheduled event; it is null while there are no subscribers.
        /// </summary>
        private EventHandler<EventArgs> _unscheduled;

        /// <summary>
        /// Occurs when the Operation is next scheduled.
        /// </summary>
        public event EventHandler<EventArgs> Scheduled
        {
            // Explicit accessors combine and remove handlers on the private delegate, so only this
            // class can invoke it.
            add { this._scheduled += value; }
            remove { this._scheduled -= value; }
        }

        /// <summary>
        /// Occurs when the Operation is next unscheduled.
        /// </summary>
        public event EventHandler<EventArgs> Unscheduled
        {
            add { this._unscheduled += value; }
            remove { this._unscheduled -= value; }
        }

        /// <summary>
        /// Fires the <see cref="Scheduled"/> event.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected virtual void OnScheduled(EventArgs e)
        {
            // The null check makes raising the event a no-op when no handler is attached.
            if (_scheduled != null)
            {
                _scheduled(this, e);
            }
        }

        /// <summary>
        /// Fires the <see cref="Unscheduled"/> event.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected virtual void OnUnscheduled(EventArgs e)
        {
            // Same guard as OnScheduled; derived classes can override this to act before or
            // instead of the handlers.
            if (_unscheduled != null)
            {
                _unscheduled(this, e);
            }
        }
        #endregion

        /// <summary>
        /// Schedules the job on the given resource at the given time. Returns true if the schedule was made.
        /// </summary>
        /// <param name="resourceName">Name of the resource.</param>
        /// <param name="dateTime">The date time.</param>
        /// <returns></returns>
        public Boolean Schedule(String resourceName, DateTime dateTime)
        {
            // Schedule reaches the planning board through the shared object model, so the record
            // must already be attached to one.
            var preactor = this.PreactorObjectModel.Preactor;
            var planningBoard = preactor.PlanningBoard;
            // The resource is looked up by name to get the number that PutOperationOnResource
            // expects.
            var resourceNumber = planningBoard.GetResourceNumber(resourceName);

            // EvaluateRecord runs on this record's format and record number before the placement
            // attempt, whatever the outcome of that attempt turns out to be.
            preactor.EvaluateRecord(this.FormatName, this.RecordNumber);

            // The board's boolean result alone decides the return value and whether the event
            // fires.
            if (planningBoard.PutOperationOnResource(this.RecordNumber, resourceNumber, dateTime))
            {
                // Handlers run synchronously, before true is returned to the caller.
                this.OnScheduled(new EventArgs());
                return true;
            }

            // A failed placement returns false and raises no event.
            return false;
        }

        /// <summary>
        /// Unschedules the job from the current resource.
        /// </summary>
        public void Unschedule()
        {
            // A locked operation is left untouched, and the method returns silently without
            // signalling.
            if (this.IsLocked) return;

            // The operation is unallocated by record number, with
            // OperationSelection.SelectedOperation passed as the selection mode.
            this.PreactorObjectModel.Preactor.PlanningBoard.UnallocateOperation(this.RecordNumber, OperationSelection.SelectedOperation);

            // IsScheduled is read again after unallocation, so Unscheduled fires only when
            // ResourceName now reads "Unspecified"; otherwise nothing is signalled.
            if (!this.IsScheduled)
                this.OnUnscheduled(new EventArgs());
        }

        public override string ToString()
        {
            // Builds its text from FormatName and Id.Value, for example "Type: Operation, Format
            // Name: Orders, PK: 42".
            return string.Format("Type: Operation, Format Name: {0}, PK: {1}", this.FormatName, this.Id.Value);
        }

        /// <summary>
        /// The constructor is protected, so instances come from derived types; both arguments are
        /// handed straight to PreactorRecord.
        /// </summary>
        protected Operation(PrimaryKey id, PreactorObjectModel preactorObjectModel)
            : base(id, preactorObjectModel)
        {

        }
    }
}
