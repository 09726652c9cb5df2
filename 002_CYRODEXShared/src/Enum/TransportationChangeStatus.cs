/*
 * Change states with None as 0; NoChange, NoRequest and Not are distinct values.
 */
namespace CYRODEX.Shared.Enum;

public enum TransportationChangeStatus
{
    None = 0,
    Added = 1,
    Removed = 2,
    Changed = 3,
    Assigned = 4,
    NoChange = 5,
    NoRequest = 6,
    Not = 7,
    Requested = 8,
    Reset = 9
}
