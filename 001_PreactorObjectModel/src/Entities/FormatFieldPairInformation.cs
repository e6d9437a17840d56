/*
 * FormatFieldPairInformation bundles a FormatFieldPair with a success flag and an error message.
 * It lets a lookup report failure without throwing; all three values are set in the constructor.
 */
namespace Preactor.ObjectModel.Entities
{
    public class FormatFieldPairInformation
    {
        #region Fields
        public bool Success { get; set; }
        public FormatFieldPair FormatFieldPair { get; set; }
        public string ErrorMessage { get; set; }

        /// <summary>
        /// The constructor of this FormatFieldPairInformation object.
        /// </summary>
        public FormatFieldPairInformation(FormatFieldPair formatFieldPair, bool success, string error)
        {
            this.Success = success;
            this.FormatFieldPair = formatFieldPair;
            this.ErrorMessage = error;
        }
        #endregion Fields
    }
}
