/*
 * Direction filter: Both as 1, Incoming as 2, Outgoing as 3.
 */
namespace CYRODEX.Shared.Enum
{
    public enum DirectionType
    {
        Both = 1,
        Incoming = 2,
        Outgoing = 3
    }
}
