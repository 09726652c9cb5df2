/*
 * Declares async calls that manage products, each application's configuration under a product, and
 * tenant-level product configuration, plus a product tree view with or without a tenant scope.
 * Writes return a Response, and reads return DTOs or lists of them.
 */
using CYRODEX.Shared.Dtos.AppProduct;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;

namespace CYRODEX.Client.Interface.Auth;

public interface IProductClient
{
    Task<Response> CreateProductAsync(DtoForProducts product);
    Task<Response> UpdateProductAsync(DtoForProducts product);
    Task<Response> DeleteProductAsync(Guid productId);
    Task<List<DtoForProducts>> GetProductsAsync();
    Task<DtoForProducts> GetProductAsync(Guid productId);
    Task<Response> CreateAppProductConfigAsync(DtoForAppProductConfig appProductConfig);
    Task<Response> UpdateAppProductConfigAsync(DtoForAppProductConfig appProductConfig);
    /// <summary>
    /// An application's configuration is addressed by the product and application id pair, not by a
    /// single key.
    /// </summary>
    Task<Response> DeleteAppProductConfigAsync(Guid productId, Guid applicationId);
    Task<List<DtoForAppProductConfig>> GetAppProductConfigsAsync(Guid productId);
    Task<DtoForProductTreeView> ProductTreeViewAsync(Guid productId);
    /// <summary>
    /// Create and update take a list, so several tenant configurations travel in one call.
    /// </summary>
    Task<Response> CreateTenantProductConfigAsync(List<DtoForTenantProductConfig> tenantProductConfig);
    Task<Response> UpdateTenantProductConfigAsync(List<DtoForTenantProductConfig> tenantProductConfig);
    Task<Response> DeleteTenantProductConfigAsync(Guid tenantId, Guid productId, Guid applicationId);
    Task<List<DtoForTenantProductConfig>> GetTenantProductConfigsAsync(Guid tenantId);
    Task<DtoForProductTreeView> TenantProductTreeViewAsync(Guid tenantId, Guid productId);
}
