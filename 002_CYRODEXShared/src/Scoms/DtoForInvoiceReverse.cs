/*
 * Request to reverse an invoice by MasterId, with the user, office, year and intimation type.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForInvoiceReverse
{
    public int MasterId { get; set; }
    public int UserId { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public string LoginUserId { get; set; }
    public CYRODEX.Shared.Enum.IntimationType IntimationType { get; set; }
    /// <summary>
    /// Starts as an empty list, so detail ids can be added without a null check.
    /// </summary>
    public List<int> DetailIds { get; set; } = new();
    public string Remarks { get; set; }
}
