/*
 * Declares the resource record contract: name, capacity, efficiency multipliers and a read-only
 * flag that tells whether the resource is finite.
 */
namespace Preactor.ObjectModel.Interfaces
{
    public interface IResource : IPreactorRecord
    {
        bool IsFinite { get; }

        #region properties

        string Name { get; set; }

        string Capacity { get; set; }

        double EfficiencyMultiplier { get; set; }
        
        double SetupEfficiencyMultiplier { get; set; }

        #endregion properties
        
    }
}
