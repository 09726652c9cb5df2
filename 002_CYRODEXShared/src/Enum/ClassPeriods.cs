/*
 * Periods one to nine, with each enum value equal to its period number.
 */
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Enum
{
    public enum ClassPeriods
    {
        /// <summary>
        /// Display(Name) gives the spaced label, while ToString still returns "Period1" without the
        /// space.
        /// </summary>
        [Display(Name = "Period 1")] Period1 = 1,
        [Display(Name = "Period 2")] Period2 = 2,
        [Display(Name = "Period 3")] Period3 = 3,
        [Display(Name = "Period 4")] Period4 = 4,
        [Display(Name = "Period 5")] Period5 = 5,
        [Display(Name = "Period 6")] Period6 = 6,
        [Display(Name = "Period 7")] Period7 = 7,
        [Display(Name = "Period 8")] Period8 = 8,
        [Display(Name = "Period 9")] Period9 = 9
    }
}
