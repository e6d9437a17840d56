using Preactor.ObjectModel.Attributes;
using Preactor.ObjectModel.Entities;
using Preactor.ObjectModel.Interfaces;

namespace Preactor.ObjectModel.BaseTypes
{
    [PreactorFormat("Resources")]
    public class Resource : PreactorRecord, IResource
    {
        /// <summary>
        ///     Returns a shortened descriptive string identifying the associated <see cref="Resource" />
        /// </summary>
        public override string ToString()
        {
            return string.Format("Type: Resource, Format Name: {0}, PK: {1}", FormatName, Id.Value);
        }

        /// <summary>
        /// Bound by field classification, not by column name. The key string given to GetValue and
        /// SetValue must stay identical.
        /// </summary>
        [PreactorField("SEQ WINDOW", FieldDeclarationType.FieldClassification)]
        public string Name
        {
            get { return (string) GetValue("Name"); }
            set { SetValue("Name", value); }
        }


        /// <summary>
        ///     Returns true if <see cref="Capacity" /> is equal to "finite" at the time of call, <see langword="false" /> otherwise.
        /// </summary>
        /// <returns>
        ///     True if a resource is finite.
        /// </returns>
        public bool IsFinite
        {
            // Ordinal, case-sensitive comparison made on every read: "Finite", padded text or a
            // null Capacity all give false, and the result follows later changes to Capacity.
            get { return Capacity == "finite"; }
        }

        [PreactorField("SEQ BUCKET CAPACITY", FieldDeclarationType.FieldClassification)]
        public string Capacity
        {
            get { return (string) GetValue("Capacity"); }
            set { SetValue("Capacity", value); }
        }

        [PreactorField("SEQ MANNING", FieldDeclarationType.FieldClassification)]
        public double EfficiencyMultiplier
        {
            // Unboxing cast: the stored value must be a boxed double. A null throws
            // NullReferenceException, and a boxed int or float throws InvalidCastException.
            get { return (double) GetValue("EfficiencyMultiplier"); }
            set { SetValue("EfficiencyMultiplier", value); }
        }

        [PreactorField("SETUP MULTIPLIER", FieldDeclarationType.FieldClassification)]
        public double SetupEfficiencyMultiplier
        {
            get { return (double) GetValue("SetupEfficiencyMultiplier"); }
            set { SetValue("SetupEfficiencyMultiplier", value); }
        }

        /// <summary>
        ///     Instantiates a <see cref="Resource" /> object.  This should only be called if specifying a Preactor Primary Key.
        ///     For all other cases <see cref="PreactorObjectModel.CreateRecord{TInterface}" />
        /// </summary>
        public Resource(PrimaryKey id, PreactorObjectModel preactorObjectModel)
            : base(id, preactorObjectModel)
        {
        }
    }
}
