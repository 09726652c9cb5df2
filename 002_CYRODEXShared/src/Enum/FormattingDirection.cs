/*
 * Two directions, implicit 0 and 1, so the default is ForwardFormatted.
 */
using System.ComponentModel;

namespace CYRODEX.Shared.Enum;

public enum FormattingDirection
{
    [Description("Forward Formatted")]
    ForwardFormatted,
    [Description("Reverse Formatted")]
    ReverseFormatted
}
