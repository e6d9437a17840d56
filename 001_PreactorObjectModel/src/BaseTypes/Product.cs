/*
 * Product maps one record of the "Products" format onto typed properties. It covers the family
 * part, operation number, like-to-like setup data, maximum span and slack. Every getter and setter
 * goes through the inherited GetValue and SetValue under a key equal to the property name, while
 * the PreactorField attribute names the format field. The class adds no behaviour beyond these
 * mappings and a descriptive ToString.
 */
namespace Preactor.ObjectModel.BaseTypes
{
    using System;
    using ObjectModel.Attributes;
    using ObjectModel.Entities;
    using Interfaces;

    /// <summary>
    /// An implementation of the product format.
    /// </summary>
    [PreactorFormat("Products")]
    public class Product : PreactorRecord, IProduct
    {
        /// <summary>
        /// The family / parent part.
        /// </summary>
        [PreactorField("FAMILY(Part No.)", FieldDeclarationType.FieldClassification)]
        public string ParentPart
        {
            get
            {
                // The key is "ParentPart", not the attribute's "FAMILY(Part No.)"; the getter and
                // setter strings must match each other.
                return (string)this.GetValue("ParentPart");
            }
            set
            {
                this.SetValue("ParentPart", value);
            }
        }

        /// <summary>
        /// The operation number.
        /// </summary>
        [PreactorField("OPERATION NUMBER (10)", FieldDeclarationType.FieldClassification)]
        public int OperationNumber
        {
            get
            {
                // The value is cast to int, so this field is expected to hold an integer operation
                // number.
                return (int)this.GetValue("OperationNumber");
            }

            set
            {
                this.SetValue("OperationNumber", value);
            }
        }

        /// <summary>
        /// The like to like setup time.
        /// </summary>
        [PreactorField("LIKE TO LIKE SETUP", FieldDeclarationType.FieldClassification)]
        public TimeSpan LikeToLikeSetupTime
        {
            get
            {
                // Like-to-like setup is read as a TimeSpan, paired with the string LikeToLikeMatch
                // below.
                return (TimeSpan)this.GetValue("LikeToLikeSetupTime");
            }

            set
            {
                this.SetValue("LikeToLikeSetupTime", value);
            }
        }

        /// <summary>
        /// The like to like match.
        /// </summary>
        [PreactorField("LIKE TO LIKE MATCH", FieldDeclarationType.FieldClassification)]
        public string LikeToLikeMatch
        {
            get
            {
                return (string)this.GetValue("LikeToLikeMatch");
            }

            set
            {
                this.SetValue("LikeToLikeMatch", value);
            }
        }

        /// <summary>
        /// The maximum operation span.
        /// </summary>
        [PreactorField("MAX OPERATION SPAN", FieldDeclarationType.FieldClassification)]
        public double MaximumOperationSpan
        {
            get
            {
                // Stored as a double, not a TimeSpan, unlike the time-valued properties around it.
                return (double)this.GetValue("MaximumOperationSpan");
            }

            set
            {
                this.SetValue("MaximumOperationSpan", value);
            }
        }

        /// <summary>
        /// The slack time override time.
        /// </summary>
        [PreactorField("SEQ SLACK", FieldDeclarationType.FieldClassification)]
        public TimeSpan SlackTime
        {
            get
            {
                // SlackTime maps the "SEQ SLACK" field, so the property and field names differ.
                return (TimeSpan)this.GetValue("SlackTime");
            }

            set
            {
                this.SetValue("SlackTime", value);
            }
        }

        public override string ToString()
        {
            // The output has the same shape as Operation.ToString, with "Product" as the type
            // label.
            return string.Format("Type: Product, Format Name: {0}, PK: {1}", this.FormatName, this.Id.Value);
        }

        /// <summary>
        /// The constructor is protected and passes its arguments unchanged to PreactorRecord.
        /// </summary>
        protected Product(PrimaryKey id, PreactorObjectModel preactorObjectModel)
            : base(id, preactorObjectModel)
        {

        }
    }
}
