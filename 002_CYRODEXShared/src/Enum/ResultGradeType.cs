/*
 * Grading scales 1 to 4; each Description shows the scale's grade span.
 */
using System.ComponentModel;

namespace CYRODEX.Shared.Enum
{
    public enum ResultGradeType
    {
        [Description("(A+ To E)")]
        OldType = 1,
        /// <summary>
        /// NewType and SemesterType take 2 and 3 implicitly.
        /// </summary>
        [Description("(A+ To NG)")]
        NewType,
        [Description("(A To F)")]
        SemesterType,
        Grade = 4
    }
}
