/*
 * Grade report styles numbered 1 to 4, each carrying a Description label for display.
 */
using System.ComponentModel;

namespace CYRODEX.Shared.Enum
{
    public enum GradeType
    {
        [Description("Grade")]
        Grade = 1,
        [Description("Marksheet")]
        Marksheet = 2,
        /// <summary>
        /// Equals Grade | Marksheet numerically, though the enum has no Flags attribute.
        /// </summary>
        [Description("Grade and Marksheet")]
        GradeAndMarksheet = 3,
        [Description("Grade with Credit Hour")]
        GradeWithCreditHour = 4
    }
}
