/*
 * Pairs an optional NepaliDate with an optional name; either may stay null.
 */
using NepDate;

namespace Allevik.Scoms.Shared;

public class CalenderItem
{
    public NepaliDate? Date { get; set; }

    public string? Name { get; set; }
}
