/*
 * Describes one ledger line: the account, office and detail ids it belongs to, its Particulars
 * text, and separate DrAmount and CrAmount values.
 */
namespace CYRODEX.Shared.Accounting;

public class LedgerDto
{
    public string Particulars { get; set; }
    public int OfficeId { get; set; }
    public decimal DrAmount { get; set; }
    public decimal CrAmount { get; set; }
    public int AccountId { get; set; }
    public string SubLedger { get; set; }
    public int DetailId { get; set; }
    public string Code { get; set; }
    public int Id { get; set; }
    /// <summary>
    /// SaveDate is text, not a DateTime, so its format is whatever the producer and consumer agree
    /// on.
    /// </summary>
    public string SaveDate { get; set; }
    public string Vtype { get; set; }
}
