/*
 * Pairs an optional Nepali calendar date with an optional name.
 */
using NepDate;

namespace CYRODEX.UI.Components.Dtos
{
    public class CalenderItem
    {
        public NepaliDate? Date { get; set; }
        public string? Name { get; set; }
    }
}
