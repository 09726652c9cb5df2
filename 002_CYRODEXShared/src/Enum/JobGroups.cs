/*
 * Administration is 1, then IT 2, Finance 3 and Marketing 4 implicitly.
 */
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Enum;

public enum JobGroups
{
    Administration = 1,
    [Display(Name = "Information & Technology")]
    IT, 
    Finance,
    Marketing
}
