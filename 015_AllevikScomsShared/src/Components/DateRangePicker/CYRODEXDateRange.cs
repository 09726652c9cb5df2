/*
 * Holds a date range as two optional strings and joins them as "from - to", with missing parts
 * left empty.
 */
namespace Allevik.Scoms.Shared.Components.DateRangePicker;

public class CYRODEXDateRange
{
    public string? FromDate { get; set; }
    public string? ToDate { get; set; }

    public string? Value
    {
        get { return FromDate + " - " + ToDate; }
    }

    public CYRODEXDateRange()
    {

    }
}
