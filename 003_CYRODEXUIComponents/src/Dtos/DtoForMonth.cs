/*
 * Pairs a numeric month id with an optional month name.
 */
namespace CYRODEX.UI.Components.Dtos
{
    public class DtoForMonth
    {
        public short MonthId { get; set; }
        public string? MonthName { get; set; }
    }
}
