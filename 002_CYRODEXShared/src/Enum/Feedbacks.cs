/*
 * Holds one member, Unknown = 0, which is also the value every unset Feedbacks field takes.
 */
namespace CYRODEX.Shared.Enum
{
    public enum Feedbacks
    {
        Unknown = 0
    }
}
