/*
 * Job states 1 to 4; Processing (1) and InProgress (4) differ.
 */
namespace CYRODEX.Shared.Enum;

public enum ProcessingStatus
{
    Processing = 1,
    Failed = 2,
    Successed = 3,
    InProgress = 4
}
