/*
 * Filter and paging criteria for certificate searches.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForCertificateFilter
{
    public int Type { get; set; }
    public string FromDate { get; set; }
    public string ToDate { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    /// <summary>
    /// Starts at 10 rows per page, while PageNumber starts at 0 unless the caller sets it.
    /// </summary>
    public int PageSize { get; set; } = 10;
    public int PageNumber { get; set; }
    public int StudentId { get; set; }
    public string FirstName { get; set; }
    /// <summary>
    /// RefNo is a short here, which limits it to 32767.
    /// </summary>
    public short RefNo { get; set; }
    public string LastName { get; set; }
}
