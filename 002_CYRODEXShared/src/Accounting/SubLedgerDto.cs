/*
 * Describes one sub-ledger entry: DrAmount and CrAmount, its account and detail ids, a
 * TemplateType and an IsDefault flag.
 */
namespace CYRODEX.Shared.Accounting;

public class SubLedgerDto
{
    public decimal DrAmount { get; set; }
    public decimal CrAmount { get; set; }
    public int Id { get; set; }
    public int DetailId { get; set; }
    public string TemplateType { get; set; }
    public bool IsDefault { get; set; }
    public string Code { get; set; }
    public string SubLedger { get; set; }
    /// <summary>
    /// SaveDate and Vtype are plain strings here, unlike the VoucherTypes enum used by the voucher
    /// DTOs.
    /// </summary>
    public string SaveDate { get; set; }
    public string Vtype { get; set; }
    public int AccountId { get; set; }
}
