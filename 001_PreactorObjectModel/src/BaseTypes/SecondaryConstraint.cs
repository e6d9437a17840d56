using Preactor.ObjectModel.Attributes;
using Preactor.ObjectModel.Entities;
using Preactor.ObjectModel.Interfaces;

namespace Preactor.ObjectModel.BaseTypes
{
    [PreactorFormat("Secondary Constraints")]
    public class SecondaryConstraint : PreactorRecord, ISecondaryConstraint
    {
        /// <summary>
        ///     Returns a shortened descriptive string identifying the associated <see cref="SecondaryConstraint" />
        /// </summary>
        public override string ToString()
        {
            return string.Format("Type: SecondaryConstraint, Format Name: {0}, PK: {1}", FormatName, Id.Value);
        }

        /// <summary>
        /// Bound by field classification; the key passed to GetValue and SetValue must match
        /// between getter and setter.
        /// </summary>
        [PreactorField("SEQ GRAPH", FieldDeclarationType.FieldClassification)]
        public string Name
        {
            get { return (string) GetValue("Name"); }
            set { SetValue("Name", value); }
        }

        [PreactorField("SECONDARY CONSTRAINT", FieldDeclarationType.FieldClassification)]
        public bool IsConstraint
        {
            // Unboxing cast: a null stored value throws NullReferenceException and a non-bool
            // value throws InvalidCastException, so a missing value never reads as false.
            get { return (bool) GetValue("IsConstraint"); }
            set { SetValue("IsConstraint", value); }
        }

        /// <summary>
        ///     Instantiates a <see cref="SecondaryConstraint" /> object.  This should only be called if specifying a Preactor Primary Key.
        ///     For all other cases <see cref="PreactorObjectModel.CreateRecord{TInterface}" />
        /// </summary>
        public SecondaryConstraint(PrimaryKey id, PreactorObjectModel preactorObjectModel)
            : base(id, preactorObjectModel)
        {
        }
    }
}
