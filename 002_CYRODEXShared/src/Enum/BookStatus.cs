/*
 * Book states numbered 1 to 6; zero, the default, is unnamed.
 */
namespace CYRODEX.Shared.Enum
{
    public enum BookStatus
    {
        Loan = 1,
        Binding = 2,
        Lost = 3,
        Available = 4,
        Reserved = 5,
        VIRTUAL = 6
    }
}
