/*
 * Selects how a mapped property's Preactor field is found: by its name or by its classification.
 */
namespace Preactor.ObjectModel.Entities
{
    public enum FieldDeclarationType
    {
        FieldName,
        FieldClassification
    }
}
