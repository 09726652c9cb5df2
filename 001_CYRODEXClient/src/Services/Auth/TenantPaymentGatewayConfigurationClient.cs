using System;
using CYRODEX.Shared.Tenants;
using System.Net.Http;
using System.Threading.Tasks;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Response;
using System.Net.Http.Json;
using System.Text.Json;
using System.Collections.Generic;

namespace CYRODEX.Client.Services.Auth
{
    /// <summary>
    /// Client for tenant payment gateway settings. Write calls parse the reply body as a Response
    /// without checking the HTTP status; read calls throw on a non-success status.
    /// </summary>
    public class TenantPaymentGatewayConfigurationClient : ITenantPaymentGatewayConfigurationClient
    {
        // private variables
        private readonly HttpClient httpClient;

        // constructor
        public TenantPaymentGatewayConfigurationClient(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        /// <summary>
        /// Insert or update a tenant payment gateway record.
        /// </summary>
        /// <param name="paymentGatewayConfiguration"> Payment Gateway Configuration </param>
        /// <returns> Response </returns>
        public async Task<Response> AddOrUpdateTenantPaymentGatewayConfiguration(TenantPaymentGatewayConfiguration paymentGatewayConfiguration)
        {
            // A POST to a single endpoint serves both insert and update, so the server decides
            // which one happens.
            HttpResponseMessage response = await httpClient.PostAsJsonAsync("authorization/api/1/TenantPaymentGatewayConfigurations/addorupdatetenantpaymentgatewayconfiguration", paymentGatewayConfiguration).ConfigureAwait(false);

            string context = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        /// <summary>
        /// Update payment gateway credential.
        /// </summary>
        /// <param name="paymentGatewayConfiguration"> Payment Gateway Configuration </param>
        /// <returns> Response </returns>
        public async Task<Response> UpdateCredentialAsync(TenantPaymentGatewayConfiguration paymentGatewayConfiguration)
        {
            // Unlike the insert-or-update call, this uses PUT and sends the whole configuration
            // object.
            HttpResponseMessage response = await httpClient.PutAsJsonAsync("authorization/api/1/TenantPaymentGatewayConfigurations/updatecredential", paymentGatewayConfiguration).ConfigureAwait(false);

            string context = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        /// <summary>
        /// Get tenant payment gateway credentials.
        /// </summary>
        /// <returns> List of Payment Gateway Configuration </returns>
        public async Task<IEnumerable<TenantPaymentGatewayConfiguration>> GetCredentialsAsync()
        {
            // A leading slash makes the path absolute from the host root, dropping any path
            // segment in BaseAddress; the credential clients use relative paths, which are
            // resolved against BaseAddress instead.
            return await httpClient.GetFromJsonAsync<IEnumerable<TenantPaymentGatewayConfiguration>>("/authorization/api/1/TenantPaymentGatewayConfigurations/getcredentials").ConfigureAwait(false);
        }

        /// <summary>
        /// Get tenant payment gateway configurations.
        /// </summary>
        /// <param name="tenantId"> Tenant Id </param>
        /// <returns> List of Payment Gateway Configuration </returns>
        public async Task<IEnumerable<TenantPaymentGatewayConfiguration>> GetTenantPaymentGatewayConfigurations(Guid tenantId)
        {
            // The route segment is the literal text "tenantId"; the value travels only in the
            // query string.
            return await httpClient.GetFromJsonAsync<IEnumerable<TenantPaymentGatewayConfiguration>>($"/authorization/api/1/TenantPaymentGatewayConfigurations/tenantId?tenantId={tenantId}").ConfigureAwait(false);
        }

        /// <summary>
        /// Get payment gateway configuration by Payment Gateway Id.
        /// </summary>
        /// <param name="paymentGatewayId"> Payment Gateway Id </param>
        /// <returns> Payment Gateway Configuration </returns>
        public async Task<TenantPaymentGatewayConfiguration> GetTenantPaymentGatewayConfiguration(Guid paymentGatewayId)
        {
            // The same route as the delete call; only the HTTP verb tells the two apart.
            return await httpClient.GetFromJsonAsync<TenantPaymentGatewayConfiguration>($"/authorization/api/1/TenantPaymentGatewayConfigurations/paymentGatewayId?paymentGatewayId={paymentGatewayId}").ConfigureAwait(false);
        }

        /// <summary>
        /// Delete tenant payment gateway configuration.
        /// </summary>
        /// <param name="paymentGatewayId"> Payment Gateway Id </param>
        /// <returns> Response </returns>
        public async Task<Response> DeleteTenantPaymentGatewayConfiguration(Guid paymentGatewayId)
        {
            // Shares its path with the single lookup above, so changing one route means checking
            // the other.
            HttpResponseMessage response = await httpClient.DeleteAsync($"/authorization/api/1/TenantPaymentGatewayConfigurations/paymentGatewayId?paymentGatewayId={paymentGatewayId}").ConfigureAwait(false);

            string context = await response.Content.ReadAsStringAsync();

            // An empty body makes Deserialize throw rather than return null.
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }
    }
}
