/*
 * Contract for listing, loading and saving vouchers, reading the main and sub-ledger lists, and
 * saving user transactions; both saves return the server's Response.
 */
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Dtos.Response;

namespace CYRODEX.Client.Interface.Accounting;

public interface IVoucherClient
{
    Task<List<VoucherListDto>> GetVouchersListAsync(string fromDate, string toDate, short officeId);
    Task<VoucherSaveDto> GetVoucherByIdAsync(int masterId, int officeId);
    Task<Response> SubmitVoucherSaveAsync(VoucherSaveDto voucher);
    Task<List<SubLedgerDto>> GetSubLedgerListAsync(int mainLedgerId, int officeId);
    Task<List<MainLedgerDto>> GetMainLedgerListAsync(short officeId);
    Task<Response> SubmitUserTransactionSaveAsync(UserTransactionsDto userTransactions);
}
