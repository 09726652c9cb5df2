/*
 * Groups numbered 1 to 7; only the first two have Display names, which add slashes.
 */
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Enum;

public enum StudentCasts
{
    [Display(Name = "BRAHAMAN/CHHETRI")]
    BRAHAMANCHHETRI = 1,
    [Display(Name = "TARAI/MADESHI")]
    TARAIMADESHI = 2,
    DALIT = 3,
    JANAJATI = 4,
    NEWAR = 5,
    MUSLIN = 6,
    OTHERS = 7
}
