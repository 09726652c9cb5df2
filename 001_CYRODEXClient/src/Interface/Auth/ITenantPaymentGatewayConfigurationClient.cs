/*
 * Declares async calls to add, update, read and delete tenant payment gateway configurations.
 * Reads come as a whole set, per tenant, or one by gateway id.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Tenants;

namespace CYRODEX.Client.Interface.Auth
{
    public interface ITenantPaymentGatewayConfigurationClient
    {
        Task<Response> AddOrUpdateTenantPaymentGatewayConfiguration(TenantPaymentGatewayConfiguration paymentGatewayConfiguration);
        Task<Response> UpdateCredentialAsync(TenantPaymentGatewayConfiguration paymentGatewayConfiguration);
        /// <summary>
        /// Unlike the per-tenant read below, this read takes no tenant id.
        /// </summary>
        Task<IEnumerable<TenantPaymentGatewayConfiguration>> GetCredentialsAsync();
        Task<IEnumerable<TenantPaymentGatewayConfiguration>> GetTenantPaymentGatewayConfigurations(Guid tenantId);
        /// <summary>
        /// The nullable return lets a lookup by gateway id yield null, so callers must check it
        /// before use.
        /// </summary>
        Task<TenantPaymentGatewayConfiguration?> GetTenantPaymentGatewayConfiguration(Guid paymentGatewayId);
        Task<Response> DeleteTenantPaymentGatewayConfiguration(Guid paymentGatewayId);
    }
}
