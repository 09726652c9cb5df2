/*
 * Sets an invoice amount for a student and year against a selected month.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForUpcomingMonthInvoice
{
    public DtoForMonth SelectedMonthForInvoiceUpdate { get; set; }
    public decimal Amount { get; set; }
    public int StudentId { get; set; }
    public short YearId { get; set; }
}
