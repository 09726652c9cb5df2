/*
 * Lists boards 1 to 7, each tagged with a Description label for display.
 */
using System.ComponentModel;

namespace CYRODEX.Shared.Enum
{
    /// <summary>
    /// Zero has no name; the boards count from 1.
    /// </summary>
    public enum BoardType
    {
        [Description("SLC")] Slc = 1,
        [Description("DLE")] Dle = 2,
        [Description("NEB")] Neb = 3,
        [Description("SCHOOL")] School = 4,
        [Description("BECC")] Bece = 5,
        [Description("SEE")] See = 6,
        [Description("N/A")] Na = 7,
    }
}
