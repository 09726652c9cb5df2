/*
 * Holds from and to date strings; Value joins them, a null side becoming empty.
 */
namespace CYRODEX.UI.Components.Dtos
{
    public class NepaliDateRange
    {
        public string? FromDate { get; set; }
        public string? ToDate { get; set; }
        public string Value { get { return FromDate + " - " + ToDate; } }
    }
}
