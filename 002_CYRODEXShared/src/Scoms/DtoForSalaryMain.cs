/*
 * Holds one salary master for an office and a YearMonth text, with posting, lock and payable
 * flags; DtoForSalaryDetail carries its SmId.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForSalaryMain
{
    public int SmId { get; set; }
    public int RefId { get; set; }
    public int RefNo { get; set; }
    public int OfficeId { get; set; }
    public string YearMonth { get; set; }
    public bool IsPosted { get; set; }
    public int Vno { get; set; }
    public bool IsLock { get; set; }
    public bool IsPayable { get; set; }
}
