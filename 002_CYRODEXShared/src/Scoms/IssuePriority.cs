/*
 * Issue priorities explicitly numbered, High at 1 down to None at 4.
 */
namespace CYRODEX.Shared.Scoms;
public enum IssuePriority
{
    High = 1,
    Medium = 2,
    Low = 3,
    None = 4,
}
