/*
 * Pairs a Preactor field name with its FieldDeclarationType; both values are set once in the
 * constructor, since the setters are private.
 */
namespace Preactor.ObjectModel.Entities
{
    public class RecordDefinition
    {
        public RecordDefinition(string preactorField, FieldDeclarationType fieldDeclarationType)
        {
            PreactorField = preactorField;
            FieldDeclarationType = fieldDeclarationType;
        }

        public string PreactorField { get; private set; }
        public FieldDeclarationType FieldDeclarationType { get; private set; }
    }
}
