/*
 * Contract with no members, implemented by VoucherEvidenceClient.
 */
namespace CYRODEX.Client.Interface.Accounting;

public interface IVoucherEvidenceClient
{
}
