namespace CYRODEX.Shared.Scoms;

/// <summary>
/// Header of an invoice or receipt sent to a student, with its amounts and the print count.
/// </summary>
public class DtoForIntimationMaster
{
    public int MasterId { get; set; }
    public string RefNo { get; set; }
    public string SaveDate { get; set; }
    public decimal DrAmount { get; set; }
    public decimal CrAmount { get; set; }
    public decimal Discount { get; set; }
    public decimal Balance { get; set; }
    public decimal TenderAmount { get; set; }
    public short PCount { get; set; }
    public short ContraId { get; set; }
    public string Remarks { get; set; }
    public int CurrentAccHead { get; set; }
    public List<IntimationDetails> Details { get; set; }
}
