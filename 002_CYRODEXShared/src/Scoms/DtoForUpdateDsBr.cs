/*
 * Sets the DsBr text for one student in an office and year, stamped with the updater and the
 * update time.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForUpdateDsBr
{
    public string DsBr { get; set; }
    public int LastUpdatedBy { get; set; }
    public DateTime LastUpdatedDateTime { get; set; }
    public int StudentId { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
}
