/*
 * Names the capacity modes a Preactor resource can be given.
 */
namespace Preactor.ObjectModel.Entities
{
    public enum ResourceCapacityType
    {
        Finite,
        Infinite,
        InfiniteWithShiftPatters
    }
}
