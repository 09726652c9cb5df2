/*
 * Request processing states 1 to 10; Processing (2), InProcess (6) and Processed (10) are
 * distinct.
 */
namespace CYRODEX.Shared.Enum
{
    public enum RequestStatus
    {
        Submitted = 1,
        Processing = 2,
        Completed = 3, 
        Failed = 4,
        PartiallyCompleted = 5,
        InProcess = 6,
        Pending = 7,
        Queued = 8,
        Initialized = 9,
        Processed = 10
    }
}
