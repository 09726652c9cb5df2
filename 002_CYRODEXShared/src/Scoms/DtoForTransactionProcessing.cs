namespace CYRODEX.Shared.Scoms;

public class DtoForTransactionProcessing
{
    public string Remarks { get; set; }
    public int StudentId { get; set; }
    public int ClassId { get; set; }
    public string MonthName { get; set; }
    public short UserId { get; set; }
    public int OfficeId { get; set; }
    public short IOfficeId { get; set; }
    public short VOfficeId { get; set; }
    public int YearId { get; set; }
    public int GroupId { get; set; }
    public int ShiftId { get; set; }
    public int LoginUserId { get; set; }
    public string InvoiceDetails { get; set; }
    public string Shift { get; set; }
    public int SectionId { get; set; }
}
