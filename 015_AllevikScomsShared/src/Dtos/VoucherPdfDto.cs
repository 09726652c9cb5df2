/*
 * Data for printing a voucher: number, save date, amount and its InWords text, voucher type,
 * narration, Encloser, two staff name and position pairs prefixed C and A, and the ledger lines,
 * which start as an empty list.
 */
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Enum;

namespace Allevik.Scoms.Shared.Dtos;

public class VoucherPdfDto
{
    public int Vno { get; set; }
    public string SaveDate { get; set; }
    public float Amount { get; set; }
    public VoucherTypes VType { get; set; }
    public string Narration { get; set; }
    public string InWords { get; set; }
    public string Encloser { get; set; }
    public string CStaffName { get; set; }
    public string CPositionName { get; set; }
    public string AStaffName { get; set; }
    public string APositionName { get; set; }
    public List<LedgerDto> Ledgers { get; set; } = new List<LedgerDto>();
}
