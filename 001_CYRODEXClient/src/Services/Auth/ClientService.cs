/*
 * Wraps the authorization API's client and tenant endpoints as typed async calls over one shared
 * HttpClient. The constructor passes the HttpClient and the optional local storage service to
 * HttpClientHelper.SetTokenInHeader, so that call has run before any request method can be used.
 * Writes (POST, PUT, DELETE) read the body as a string and deserialize it case-insensitively
 * without checking the status code. Reads use GetFromJsonAsync, which throws HttpRequestException
 * on a non-success status. No method here catches exceptions, so network and JSON errors reach the
 * caller.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Organization;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.Auth
{
    /// <summary>
    /// Every route is relative, so the injected HttpClient needs a BaseAddress; without one,
    /// HttpClient throws InvalidOperationException on the first request.
    /// </summary>
    public class ClientService : IClientService
    {
        /// <summary>
        /// Shared by all request methods, so default headers placed on it in the constructor go out
        /// with every later request made through it.
        /// </summary>
        private readonly HttpClient httpClient;
        private readonly ILocalStorageService localStorageService;

        /// <summary>
        /// localStorageService is optional and defaults to null. A null value is stored and handed
        /// to the helper unchanged, so the helper's own handling of null decides what ends up on
        /// the client.
        /// </summary>
        public ClientService(HttpClient httpClient, ILocalStorageService localStorageService = null)
        {
            this.httpClient = httpClient;
            this.localStorageService = localStorageService;

            // Runs during construction, so whatever the helper sets on the client is already in
            // place for the first request made through this instance.
            HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
        }

        /// <summary>
        /// POSTs the registration DTO as JSON and returns the body parsed as an
        /// OrganizationResponse. The status code is not checked, so an error body is parsed the
        /// same way as a success body.
        /// </summary>
        public async Task<OrganizationInfoesDto.OrganizationResponse>
            ClientRegisterAsync(DtoForScomsClientRegister clientRegister)
        {
            var registerClientResponse =
                await httpClient.PostAsJsonAsync("authorization/api/1/client/scomsclientregister", clientRegister)
                    .ConfigureAwait(false);

            // The body is read as a string so the options below can be applied. An empty body
            // makes Deserialize throw JsonException, and a literal JSON null returns null.
            var registerClientContext = await registerClientResponse.Content.ReadAsStringAsync();

            // PropertyNameCaseInsensitive lets a JSON key such as "name" fill a property named
            // Name. The default options of JsonSerializer.Deserialize are case-sensitive, whereas
            // GetFromJsonAsync already uses the web defaults.
            return JsonSerializer.Deserialize<OrganizationInfoesDto.OrganizationResponse>
                (registerClientContext, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });
        }

        /// <summary>
        /// Follows the same flow as ClientRegisterAsync but uses PUT on the update route; one DTO
        /// type carries both registration and update data.
        /// </summary>
        public async Task<OrganizationInfoesDto.OrganizationResponse>
            UpdateClientInfoAsync(DtoForScomsClientRegister clientRegister)
        {
            var updateClientInfoResponse =
                await httpClient.PutAsJsonAsync("authorization/api/1/client/updateclientinfo", clientRegister)
                    .ConfigureAwait(false);

            var updateClientInfoContext = await updateClientInfoResponse.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<OrganizationInfoesDto.OrganizationResponse>
                (updateClientInfoContext, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });
        }

        /// <summary>
        /// A non-success status throws HttpRequestException and a malformed body throws
        /// JsonException. A JSON null body returns null rather than an empty list.
        /// </summary>
        public async Task<List<DtoForScomsClientRegister>>
            ScomsClientListAsync()
        {
            return await httpClient.GetFromJsonAsync<List<DtoForScomsClientRegister>>
                ("authorization/api/1/client/clientlist")
                .ConfigureAwait(false);
        }

        /// <summary>
        /// The Guid is written in its default hyphenated form, e.g.
        /// clientinfo?orgnId=01234567-89ab-cdef-0123-456789abcdef.
        /// </summary>
        public async Task<DtoForScomsClientRegister>
            ClientInfoAsync(Guid id)
        {
            return await httpClient.GetFromJsonAsync<DtoForScomsClientRegister>
                ($"authorization/api/1/client/clientinfo?orgnId={id}")
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Posts the payment settings and parses the reply into the shared Response type, using the
        /// same case-insensitive options as the organization calls.
        /// </summary>
        public async Task<Shared.Dtos.Response.Response>
            UpdatePaymentSettingAsync(DtoForUpdatePaymentSetting updatePaymentSetting)
        {
            var response =
                await httpClient.PostAsJsonAsync("authorization/api/1/Client/updatepaymentsetting", updatePaymentSetting)
                    .ConfigureAwait(false);

            var responseContext = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Shared.Dtos.Response.Response>(responseContext, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }

        /// <summary>
        /// Whatever the server returns for key generation is available only through the parsed
        /// Response; nothing is stored on this instance.
        /// </summary>
        public async Task<Shared.Dtos.Response.Response>
            GenerateApiKeyAsync(Shared.Dtos.Auth.DtoForGenerateApiKey generateApiKey)
        {
            var response =
                await httpClient.PostAsJsonAsync("authorization/api/1/Client/generateapikey", generateApiKey)
                    .ConfigureAwait(false);

            var responseContext = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Shared.Dtos.Response.Response>(responseContext, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }


        /// <summary>
        /// Sends no filter in the query. Like the other reads, it throws on a non-success status
        /// instead of returning null.
        /// </summary>
        public async Task<List<Shared.Tenant.DtoForTenantInfo>>
            GetTenantInfoesAsync()
        {
            return await httpClient
                .GetFromJsonAsync<List<Shared.Tenant.DtoForTenantInfo>>("authorization/api/1/Client/tenantinfoes")
                .ConfigureAwait(false);
        }

        /// <summary>
        /// tenantId is sent as a hyphenated Guid. A server reply of [] yields an empty list, and a
        /// reply of null yields null.
        /// </summary>
        public async Task<List<Shared.Tenant.DtoForTenantConfiguration>>
            GetTenantConfigurationsAsync(Guid tenantId)
        {
            return await httpClient
                .GetFromJsonAsync<List<Shared.Tenant.DtoForTenantConfiguration>>
                    ($"authorization/api/1/Client/tenantconfigurations?tenantid={tenantId}")
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Creates a configuration with POST. The update method below sends the same DTO type with
        /// PUT to a sibling route.
        /// </summary>
        public async Task<Shared.Dtos.Response.Response>
            CreateTenantConfigurationAsync(Shared.Tenant.DtoForTenantConfiguration tenantConfiguration)
        {
            var response =
                await httpClient
                    .PostAsJsonAsync("authorization/api/1/Client/createtenantconfiguration", tenantConfiguration)
                    .ConfigureAwait(false);

            var responseContext = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Shared.Dtos.Response.Response>(responseContext, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }

        /// <summary>
        /// Same DTO and parsing as the create call; only the HTTP verb and the route differ.
        /// </summary>
        public async Task<Shared.Dtos.Response.Response>
            UpdateTenantConfigurationAsync(Shared.Tenant.DtoForTenantConfiguration tenantConfiguration)
        {
            var response =
                await httpClient
                    .PutAsJsonAsync("authorization/api/1/Client/updatetenantconfiguration", tenantConfiguration)
                    .ConfigureAwait(false);

            var responseContext = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Shared.Dtos.Response.Response>(responseContext, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }

        /// <summary>
        /// Looks up one configuration by its own id, which is a different value from the tenantId
        /// used by GetTenantConfigurationsAsync.
        /// </summary>
        public async Task<Shared.Tenant.DtoForTenantConfiguration>
            GeTenantConfigurationAsync(Guid id)
        {
            return await httpClient
                .GetFromJsonAsync<Shared.Tenant.DtoForTenantConfiguration>
                    ($"authorization/api/1/Client/tenantconfiguration?id={id}")
                .ConfigureAwait(false);
        }


        /// <summary>
        /// Returns a single profile object for the tenant rather than a list; it throws on a
        /// non-success status.
        /// </summary>
        public async Task<Shared.Tenant.DtoForTenantOfficesProfile>
            GetTenantOfficeProfileAsync(Guid tenantId)
        {
            return await httpClient
                .GetFromJsonAsync<Shared.Tenant.DtoForTenantOfficesProfile>
                    ($"authorization/api/1/client/tenantprofile?tenantId={tenantId}")
                .ConfigureAwait(false);
        }

        /// <summary>
        /// tenantId is joined by string concatenation. A null tenantId gives clearcache?tenantId=
        /// with an empty value, because concatenation treats null as an empty string.
        /// </summary>
        public async Task<Shared.Dtos.Response.Response>
            ClearTenantCacheAsync(string tenantId)
        {
            var response =
                await httpClient.DeleteAsync($"authorization/api/1/Client/clearcache?tenantId=" + tenantId)
                    .ConfigureAwait(false);

            var responseContext = await response.Content.ReadAsStringAsync();

            // The DELETE reply body is parsed exactly like the POST and PUT results.
            return JsonSerializer.Deserialize<Shared.Dtos.Response.Response>(responseContext, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }
    }
}
