/*
 * Declares async client operations for registering and maintaining client organizations and their
 * tenant configuration. Register and update both take DtoForScomsClientRegister and return the
 * nested OrganizationInfoesDto.OrganizationResponse. The payment, API key and configuration
 * mutations return the shared Response instead. Tenant configurations are listed by tenant Guid,
 * fetched one at a time by their own Guid, and the tenant cache is cleared by a string tenant id.
 */
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Organization;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Client.Interface.Auth;

public interface IClientService
{
    #region Client

    Task<OrganizationInfoesDto.OrganizationResponse> ClientRegisterAsync(DtoForScomsClientRegister clientRegister);
    Task<OrganizationInfoesDto.OrganizationResponse> UpdateClientInfoAsync(DtoForScomsClientRegister clientRegister);
    Task<List<DtoForScomsClientRegister>> ScomsClientListAsync();
    Task<DtoForScomsClientRegister> ClientInfoAsync(Guid id);
    Task<Response> UpdatePaymentSettingAsync(DtoForUpdatePaymentSetting updatePaymentSetting);
    Task<Response> GenerateApiKeyAsync(DtoForGenerateApiKey generateApiKey);

    #endregion

    #region TenantConfiguration

    Task<List<DtoForTenantInfo>> GetTenantInfoesAsync();
    Task<List<DtoForTenantConfiguration>> GetTenantConfigurationsAsync(Guid tenantId);
    Task<Response> CreateTenantConfigurationAsync(DtoForTenantConfiguration tenantConfiguration);
    Task<Response> UpdateTenantConfigurationAsync(DtoForTenantConfiguration tenantConfiguration);
    Task<DtoForTenantConfiguration> GeTenantConfigurationAsync(Guid id);
    Task<DtoForTenantOfficesProfile> GetTenantOfficeProfileAsync(Guid tenantId);
    Task<Response> ClearTenantCacheAsync(string tenantId);

    #endregion
}
