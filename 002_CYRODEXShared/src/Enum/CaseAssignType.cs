/*
 * Kinds of case assignment step, 1 to 5, from Initial to Close.
 */
namespace CYRODEX.Shared.Enum
{
    public enum CaseAssignType
    {
        Initial = 1,
        ReAssign = 2,
        Escalate = 3,
        ReOpen = 4,
        Close = 5
    }
}
