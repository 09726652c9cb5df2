/*
 * A voucher as it is listed: heading, Vno, text date, total Amount, VType, narration, and the
 * LedgerDto lines it holds, plus Posted and IsSystemGenerated flags.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Accounting;

public class VoucherListDto
{
    public string Heading { get; set; }
    public decimal CrAmount { get; set; }
    public bool Posted { get; set; }
    public int Vno { get; set; }
    public string SaveDate { get; set; }
    public decimal Amount { get; set; }
    public VoucherTypes VType { get; set; }
    public string Narration { get; set; }
    public string InWord { get; set; }
    public string Encloser { get; set; }
    /// <summary>
    /// CreatedBy and ApprovedBy are plain strings here, whereas VoucherSaveDto carries them as
    /// StaffMainDto objects.
    /// </summary>
    public string CreatedBy { get; set; }
    public string ApprovedBy { get; set; }
    /// <summary>
    /// Ledgers has no initializer, so it is null until assigned.
    /// </summary>
    public List<LedgerDto> Ledgers { get; set; }
    public int MasterId { get; set; }
    public bool IsSystemGenerated { get; set; }
}
