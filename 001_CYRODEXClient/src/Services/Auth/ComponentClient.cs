/*
 * Calls the authorization API's component endpoints: two reads that return a list or a single
 * component, plus add and update writes. Both reads catch every exception and return null, so a
 * caller cannot tell a failed request from a JSON null body. The writes let network errors
 * propagate and parse whatever body comes back into Response without a status check. The
 * constructor passes the HttpClient and the optional storage service to
 * HttpClientHelper.SetTokenInHeader.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.Auth
{
    public class ComponentClient : IComponentClient
    {
        private readonly HttpClient httpClient;
        private readonly ILocalStorageService localStorageService;

        public ComponentClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
        {
            this.httpClient = httpClient;
            this.localStorageService = localStorageService;

            HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
        }

        /// <summary>
        /// Any failure, such as a non-success status, a timeout or malformed JSON, returns null
        /// rather than an empty list, so callers must check for null.
        /// </summary>
        public async Task<List<DtoForComponents>> GetComponentsAsync()
        {
            try
            {
                return await httpClient.GetFromJsonAsync<List<DtoForComponents>>("authorization/api/1/Components/getcomponents")
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// componentId is sent as a hyphenated Guid. If an unknown id produces a non-success
        /// status, the result is also null.
        /// </summary>
        public async Task<DtoForComponents> GetComponentAsync(Guid componentId)
        {
            try
            {
                return await httpClient.GetFromJsonAsync<DtoForComponents>($"authorization/api/1/Components/getcomponent?componentId={componentId}")
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Add uses POST and update uses PUT on sibling routes; both send the whole DTO as the JSON
        /// body.
        /// </summary>
        public async Task<Response>
            AddComponentAsync(DtoForComponents component)
        {
            var response =
                await httpClient.PostAsJsonAsync("authorization/api/1/Components/addcomponent", component)
                    .ConfigureAwait(false);

            var responseContext = await response.Content.ReadAsStringAsync();

            // Case-insensitive matching lets camelCase JSON keys fill the PascalCase properties of
            // Response.
            return JsonSerializer.Deserialize<Response>(responseContext, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }

        public async Task<Response>
            UpdateComponentAsync(DtoForComponents component)
        {
            var response =
                await httpClient.PutAsJsonAsync("authorization/api/1/Components/updatecomponent", component)
                    .ConfigureAwait(false);

            var responseContext = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(responseContext, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }
    }
}
