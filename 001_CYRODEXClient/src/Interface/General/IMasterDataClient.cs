/*
 * Declares one async call fetching master data for a user id and an office id.
 */
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General
{
    public interface IMasterDataClient
    {
        Task<DtoForScomsMasterData> GetMasterDataAsync(short scomsUserId, short officeId);
    }
}
