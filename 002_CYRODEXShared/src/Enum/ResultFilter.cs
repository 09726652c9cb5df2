/*
 * A, P and F (1 to 3) carry Description labels; All, Fail and Pass are separate values 4, 6 and 7.
 */
using System.ComponentModel;

namespace CYRODEX.Shared.Enum;

public enum ResultFilter
{
    [Description("All")] 
    A = 1,
    [Description("Pass")] 
    P = 2,
    [Description("Fail")] 
    F = 3,
    All = 4,
    Enrolled = 5,
    Fail = 6,
    Pass = 7
}
