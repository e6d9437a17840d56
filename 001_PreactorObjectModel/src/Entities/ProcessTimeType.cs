/*
 * Names the ways an operation's process time can be expressed.
 */
namespace Preactor.ObjectModel.Entities
{
    public enum ProcessTimeType
    {
        TimePerItem,
        TimePerBatch,
        TimePerHour,
        ResourceSpecificOpTime,
        ResourceSpecificBatchTime,
        ResourceSpecificRatePerHour,
        EndTime
    }
}
