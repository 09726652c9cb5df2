/*
 * Declares async calls to create and update a tenant IRD credential and to read them back; the
 * read returns a list for the tenant id.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Tenants;

namespace CYRODEX.Client.Interface.Auth;

public interface ITenantIrdCredentialClient
{
    Task<Response> CreateIrdCredentialAsync(DtoForTenantIrdCredential irdCredential);
    Task<Response> UpdateIrdCredentialAsync(DtoForTenantIrdCredential irdCredential);
    Task<List<DtoForTenantIrdCredential>> GetIrdCredentialAsync(Guid tenantId);
}
