/*
 * Contract for reading account-tree entries by type or by manage head.
 */
using CYRODEX.Shared.Accounting;

namespace CYRODEX.Client.Interface.Accounting;

public interface IAccTreeClient
{
    Task<List<AccountTreeDto>> GetAccTreeListAsync(int typeId);
    Task<AccountTreeDto> GetManageHeadAsync(string manageHead);
}
