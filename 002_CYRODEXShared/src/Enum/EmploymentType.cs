/*
 * Employment kinds 1 to 4; only the first two carry Description labels.
 */
using System.ComponentModel;

namespace CYRODEX.Shared.Enum;

public enum EmploymentType
{
    [Description("Full Time")] 
    FullTime = 1,
    [Description("Part Time")] 
    PartTime = 2,
    Other = 3,
    Permanent = 4
}
