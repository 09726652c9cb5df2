/*
 * Declares one async call that sends an estimate DTO and receives one of the same type back.
 */
using CYRODEX.Shared.Tenant;
using System.Threading.Tasks;

namespace CYRODEX.Client.Interface.Auth
{
    public interface ITenantEstimateClient
    {
        Task<DtoForTenantEstimate> GenerateEstimateAsync(DtoForTenantEstimate estimate);
    }
}
