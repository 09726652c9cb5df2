/*
 * Lists preset time windows from Last1Hour to Last7Days, each with a Description attribute holding
 * display text, plus Custom, which has none; values start at 1, so the default value 0 matches no
 * member.
 */
using System.ComponentModel;

namespace CYRODEX.UI.Components.Enums
{
    public enum DateFilter
    {
        [Description("Last 1 Hour")]
        Last1Hour = 1,

        [Description("Last 6 Hours")]
        Last6Hours = 2,

        [Description("Last 12 Hours")]
        Last12Hours = 3,

        [Description("Last 24 Hours")]
        Last24Hours = 4,

        [Description("Last 7 Days")]
        Last7Days = 5,

        Custom = 6
    }
}
