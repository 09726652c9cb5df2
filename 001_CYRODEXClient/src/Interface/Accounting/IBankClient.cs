/*
 * Contract for listing, fetching and saving an office's bank accounts, and for reading bank
 * categories as account-tree entries.
 */
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Dtos.Response;

namespace CYRODEX.Client.Interface.Accounting;

public interface IBankClient
{
    Task<List<BankInfoDto>> GetBankInfoesAsync(int officeId);
    Task<BankInfoDto> GetBankByIdAsync(int accountId);
    Task<List<AccountTreeDto>> GetBankCategoriesListAsync();
    Task<Response> SubmitBankAsync(BankInfoDto bankInfo);
}
