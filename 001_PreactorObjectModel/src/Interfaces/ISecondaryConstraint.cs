/*
 * Declares a named secondary constraint record with a flag that switches constraint behaviour.
 */
namespace Preactor.ObjectModel.Interfaces
{
    public interface ISecondaryConstraint:IPreactorRecord
    {
        string Name { get; set; }

        bool IsConstraint { get; set; }
    }
}
