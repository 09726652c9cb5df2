/*
 * Work arrangements 1 to 3, each with a Display name for labels.
 */
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Enum;

public enum JobTypes
{
    [Display(Name="Full Time")] 
    FullTime = 1,
    [Display(Name="Part-Time")] 
    PartTime = 2,
    [Display(Name="Remote")] 
    Remote = 3
}
