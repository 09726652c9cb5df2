/*
 * History entry holding a date range, a day count, a DsBr value and who last updated it; every
 * field except NoOfDays is text.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForDsBrHistory
{
    public string FromDate { get; set; }
    public string ToDate { get; set; }
    public int NoOfDays { get; set; }
    public string DsBr { get; set; }
    public string UpdatedBy { get; set; }
    public string LastUpdatedDateTime { get; set; }
}
