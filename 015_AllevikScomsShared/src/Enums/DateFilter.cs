/*
 * Time windows numbered from 1, so 0 is no member and a default DateFilter matches none; Last7Days
 * is 5 and Custom is 6.
 */
using System.ComponentModel;

namespace Allevik.Scoms.Shared.Enums
{
    public enum DateFilter
    {
        [Description("Last 1 Hour")]
        Last1Hour = 1,
        [Description("Last 6 Hours")]
        Last6Hours,
        [Description("Last 12 Hours")]
        Last12Hours,
        [Description("Last 24 Hours")]
        Last24Hours,
        [Description("Last 7 Days")]
        Last7Days,
        Custom
    }
}
