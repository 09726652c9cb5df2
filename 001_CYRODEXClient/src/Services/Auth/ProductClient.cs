/*
 * Manages products, their per-application configurations and per-tenant product configurations
 * through the authorization API's Products routes. Writes use POST, PUT or DELETE and parse the
 * body into Response without a status check. Most reads catch every exception and return null.
 * TenantProductTreeViewAsync is the one read whose failures reach the caller: it rethrows
 * HttpRequestException and does not catch JsonException. The constructor passes the HttpClient and
 * the optional storage service to HttpClientHelper.SetTokenInHeader.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.AppProduct;
using CYRODEX.Shared.Dtos.Response;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.Auth
{
    /// <summary>
    /// The methods come in three groups on one route prefix: products keyed by productId, product
    /// configs keyed by productId and applicationId, and tenant product configs that also take
    /// tenantId.
    /// </summary>
    public class ProductClient : IProductClient
    {
        private readonly HttpClient httpClient;
        private readonly ILocalStorageService localStorageService;

        public ProductClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
        {
            this.httpClient = httpClient;
            this.localStorageService = localStorageService;

            HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
        }

        /// <summary>
        /// Creates with POST and returns the parsed Response; a non-success status is not turned
        /// into an exception.
        /// </summary>
        public async Task<Response> CreateProductAsync(DtoForProducts product)
        {
            var response =
                await httpClient.PostAsJsonAsync("authorization/api/1/Products/createproduct", product)
                    .ConfigureAwait(false);

            var responseContext = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(responseContext, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }

        /// <summary>
        /// Updates with PUT, sending the same DTO type that create uses.
        /// </summary>
        public async Task<Response> UpdateProductAsync(DtoForProducts product)
        {
            var response =
                await httpClient.PutAsJsonAsync("authorization/api/1/Products/updateproduct", product)
                    .ConfigureAwait(false);

            var responseContext = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(responseContext, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }

        /// <summary>
        /// Identifies the product only by its Guid in the query; no body is sent.
        /// </summary>
        public async Task<Response> DeleteProductAsync(Guid productId)
        {
            var response =
                await httpClient.DeleteAsync($"authorization/api/1/Products/deleteproduct?productId={productId}")
                    .ConfigureAwait(false);

            var responseContext = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(responseContext, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }

        /// <summary>
        /// Returns null on any exception, so null means either a failed call or a JSON null body,
        /// never an empty product list.
        /// </summary>
        public async Task<List<DtoForProducts>> GetProductsAsync()
        {
            try
            {
                return await httpClient.GetFromJsonAsync<List<DtoForProducts>>($"authorization/api/1/Products/getproducts")
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                return null;
            }

        }

        /// <summary>
        /// productId is sent as a hyphenated Guid; a failed lookup returns null rather than
        /// throwing.
        /// </summary>
        public async Task<DtoForProducts> GetProductAsync(Guid productId)
        {
            try
            {
                return await httpClient.GetFromJsonAsync<DtoForProducts>($"authorization/api/1/Products/getproduct?productId={productId}")
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                return null;
            }
        }



        /// <summary>
        /// The method is named Create, but it posts to the saveproductconfig route.
        /// </summary>
        public async Task<Response> CreateAppProductConfigAsync(DtoForAppProductConfig appProductConfig)
        {
            var response =
                await httpClient.PostAsJsonAsync("authorization/api/1/Products/saveproductconfig", appProductConfig)
                    .ConfigureAwait(false);

            var responseContext = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(responseContext, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }

        /// <summary>
        /// The PUT counterpart of CreateAppProductConfigAsync, using the same DTO type.
        /// </summary>
        public async Task<Response> UpdateAppProductConfigAsync(DtoForAppProductConfig appProductConfig)
        {
            var response =
                await httpClient.PutAsJsonAsync("authorization/api/1/Products/updateproductconfig", appProductConfig)
                    .ConfigureAwait(false);

            var responseContext = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(responseContext, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }

        /// <summary>
        /// A product config is identified by the pair of productId and applicationId, so both are
        /// required to delete one entry.
        /// </summary>
        public async Task<Response> DeleteAppProductConfigAsync(Guid productId,
            Guid applicationId)
        {
            var response =
                await httpClient.DeleteAsync($"authorization/api/1/Products/deleteproductconfig?productId={productId}&applicationId={applicationId}")
                    .ConfigureAwait(false);

            var responseContext = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(responseContext, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }

        /// <summary>
        /// Lists every config for one product. Any exception becomes null.
        /// </summary>
        public async Task<List<DtoForAppProductConfig>> GetAppProductConfigsAsync(Guid productId)
        {
            try
            {
                return await httpClient.GetFromJsonAsync<List<DtoForAppProductConfig>>($"authorization/api/1/Products/getproductconfigs?productId={productId}")
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                return null;
            }
        }


        /// <summary>
        /// Fetches the product's tree view for productId only. Unlike TenantProductTreeViewAsync,
        /// it returns null on any failure.
        /// </summary>
        public async Task<DtoForProductTreeView> ProductTreeViewAsync(Guid productId)
        {
            try
            {
                return await httpClient.GetFromJsonAsync<DtoForProductTreeView>($"authorization/api/1/Products/treeview?productId={productId}")
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Sends the whole list as one JSON array in a single POST, so several tenant configs are
        /// saved by one request.
        /// </summary>
        public async Task<Response> CreateTenantProductConfigAsync(List<DtoForTenantProductConfig> tenantProductConfig)
        {
            var response =
                await httpClient.PostAsJsonAsync("authorization/api/1/Products/savetenantproductconfig", tenantProductConfig)
                    .ConfigureAwait(false);

            var responseContext = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(responseContext, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }

        /// <summary>
        /// Also sends a JSON array, but with PUT; the server reply is one Response for the whole
        /// batch.
        /// </summary>
        public async Task<Response> UpdateTenantProductConfigAsync(List<DtoForTenantProductConfig> tenantProductConfig)
        {
            var response =
                await httpClient.PutAsJsonAsync("authorization/api/1/Products/updatetenantproductconfig", tenantProductConfig)
                    .ConfigureAwait(false);

            var responseContext = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(responseContext, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }

        /// <summary>
        /// A tenant product config is identified by the triple of tenantId, productId and
        /// applicationId, one more key than the plain product config delete.
        /// </summary>
        public async Task<Response> DeleteTenantProductConfigAsync(Guid tenantId, Guid productId,
            Guid applicationId)
        {
            var response =
                await httpClient.DeleteAsync($"authorization/api/1/Products/deletetenantproductconfig?tenantId={tenantId}&productId={productId}&applicationId={applicationId}")
                    .ConfigureAwait(false);

            var responseContext = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(responseContext, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }

        /// <summary>
        /// Lists the configs for one tenant. Any exception becomes null.
        /// </summary>
        public async Task<List<DtoForTenantProductConfig>> GetTenantProductConfigsAsync(Guid tenantId)
        {
            try
            {
                return await httpClient.GetFromJsonAsync<List<DtoForTenantProductConfig>>($"authorization/api/1/Products/gettenantproductconfigs?tenantId={tenantId}")
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                return null;
            }
        }


        /// <summary>
        /// Takes tenantId as well as productId. A non-success status, or a malformed body that
        /// raises JsonException, surfaces to the caller instead of becoming null.
        /// </summary>
        public async Task<DtoForProductTreeView>
            TenantProductTreeViewAsync(Guid tenantId, Guid productId)
        {
            try
            {
                return await httpClient.GetFromJsonAsync<DtoForProductTreeView>($"authorization/api/1/Products/tenantproducttreeview?tenantId={tenantId}&productId={productId}")
                    .ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // Rethrows the caught exception, so the catch block adds no recovery and callers
                // see the HttpRequestException.
                throw ex;
            }
        }
    }
}
