/*
 * Names the ways an operation's span may relate to a time window when filtering.
 */
namespace Preactor.ObjectModelExtensions.Entities
{
    public enum WindowFilter
    {
        All,
        StartsIn,
        EndsIn,
        StartsAndEndsIn,
        StartInEndsAfter,
        StartsBeforeEndsIn,
        StartBeforeEndsAfter
    }
}
