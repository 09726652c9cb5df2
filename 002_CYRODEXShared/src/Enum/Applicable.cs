/*
 * Monthly or yearly period; Description gives the shown name, and values start at 1, so zero
 * matches neither.
 */
using System.ComponentModel;

namespace CYRODEX.Shared.Enum;

public enum Applicable
{
    [Description("Monthly")]
    Monthly = 1,
    [Description("Yearly")]
    Yearly = 2
}
