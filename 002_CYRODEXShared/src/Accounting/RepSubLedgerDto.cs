/*
 * Holds one voucher line in a sub-ledger report, tied to its voucher by MasterId and Vno, with
 * DrAmount and CrAmount, a text date, Particulars and Narration.
 */
namespace CYRODEX.Shared.Accounting;

public class RepSubLedgerDto
{
    public int MasterId { get; set; }
    public string Heading { get; set; }
    public decimal DrAmount { get; set; }
    public decimal CrAmount { get; set; }
    public string SaveDate { get; set; }
    public string Particulars { get; set; }
    public int Vno { get; set; }
    public string Narration { get; set; }
}
