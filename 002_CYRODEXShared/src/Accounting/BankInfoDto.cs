/*
 * A plain data carrier for a bank account: account identity, category and type ids, contact
 * details, and an online-payment flag.
 */
namespace CYRODEX.Shared.Accounting;

public class BankInfoDto
{
    public short CategoryId { get; set; }
    public short AcTypeId { get; set; }
    public int OfficeId { get; set; }
    public string Email { get; set; }
    public int AccountId { get; set; }
    /// <summary>
    /// Audit fields are set by whoever builds the object; nothing here fills them.
    /// </summary>
    public short LastUpdatedBy { get; set; }
    public DateTime LastUpdatedDateTime { get; set; }
    public string AccountNo { get; set; }
    public string BankName { get; set; }
    public string Address { get; set; }
    public string PhoneNo { get; set; }
    public bool EnableOnlinePayment { get; set; }
    public string MainLedger { get; set; }
}
