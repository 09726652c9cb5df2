namespace CYRODEX.Shared.Scoms;

public class DtoForCertificateFilter
{
    public string Type { get; set; }
    public DateTime FromDate { get; set; }
    public DateTime ToDate { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public string PageSize { get; set; }
    public string PageNumber { get; set; }
    public int StudentId { get; set; }
    public string FirstName { get; set; }
    public short RefNo { get; set; }
    public string LastName { get; set; }
}
