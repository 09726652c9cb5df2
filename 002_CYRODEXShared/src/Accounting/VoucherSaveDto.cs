/*
 * Carries a voucher to be saved: the CUserId, AUserId and MUserId user ids with CDate and MDate,
 * FYearId and office, VType, Amount, InWord and narration, and its LedgerDto lines.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Accounting;

public class VoucherSaveDto
{
    public short CUserId { get; set; }
    public DateTime CDate { get; set; }
    public short AUserId { get; set; }
    public short MUserId { get; set; }
    public DateTime MDate { get; set; }
    public short FYearId { get; set; }
    public int OfficeId { get; set; }
    /// <summary>
    /// SaveDate is text while CDate and MDate are DateTime, so the voucher date and the audit
    /// stamps travel in different forms.
    /// </summary>
    public string SaveDate { get; set; }
    public VoucherTypes VType { get; set; }
    /// <summary>
    /// Ledgers starts as an empty list, so Add works right away and a voucher with no lines carries
    /// zero entries rather than null.
    /// </summary>
    public List<LedgerDto> Ledgers { get; set; } = new();
    public decimal Amount { get; set; }
    public string InWord { get; set; }
    public string Narration { get; set; }
    public bool Posted { get; set; }
    public int Vno { get; set; }
    public string Encloser { get; set; }
    /// <summary>
    /// CreatedBy and ApprovedBy are full staff objects here, not the name strings used in
    /// VoucherListDto.
    /// </summary>
    public CYRODEX.Shared.HRM.StaffMainDto CreatedBy { get; set; }
    public CYRODEX.Shared.HRM.StaffMainDto ApprovedBy { get; set; }
    public int MasterId { get; set; }
    public bool IsSystemGenerated { get; set; }
}
