/*
 * Declares one async call that lists bank information records.
 */
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General;

public interface IBankClient
{
    Task<List<DtoForBankInfoes>> GetBankInfoesAsync();
}
