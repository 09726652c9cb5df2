/*
 * Numbers the eight blood groups 1 to 8, each with a Description label such as "AB-" for display.
 */
using System.ComponentModel;

namespace CYRODEX.Shared.Enum
{
    /// <summary>
    /// No member is 0, so an unset field holds a value with no name.
    /// </summary>
    public enum BloodGroupTypes
    {
        [Description("A+")]
        APositive = 1,
        [Description("A-")]
        ANegative = 2,
        [Description("B+")]
        BPositive = 3,
        [Description("B-")]
        BNegative = 4,
        [Description("O+")]
        OPositive = 5,
        [Description("O-")]
        ONegative = 6,
        [Description("AB+")]
        ABPositive = 7,
        [Description("AB-")]
        ABNegative = 8
    }
}
