using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.Students
{
    /// <summary>
    /// Provides methods for managing income types, including retrieval, creation, and submission, via an API.
    /// </summary>
    /// <remarks>IncomeTypeClient encapsulates HTTP communication with the backend service for income type
    /// operations. It uses authentication tokens for secure access and expects JSON-formatted responses. All methods
    /// are asynchronous and are suitable for use in web applications or services that require interaction with the
    /// income management API.</remarks>
    public class IncomeTypeClient : IIncomeTypeClient
    {
        private readonly HttpClient httpClient;
        private readonly ILocalStorageService localStorageService;

        public IncomeTypeClient(HttpClient httpClient, ILocalStorageService? localStorageService = null)
        {
            this.httpClient = httpClient;
            // The null-forgiving operator only silences the compiler; the field stays null when no
            // storage service is passed.
            this.localStorageService = localStorageService!;
            // The token is set on the shared HttpClient's default headers once, so it applies to
            // all requests made through this client.
            HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
        }

        public async Task<List<DtoForIncomeType>> GetIncomeTypesAsync(bool includeInactive = false)
        {
            // The bool is interpolated as "True" or "False", so the server must parse it
            // case-insensitively.
            var incomeTypes = await httpClient.GetFromJsonAsync<List<DtoForIncomeType>>($"scomsbilling/api/1/IncomeTypes/incometypes?includeInactive={includeInactive}").ConfigureAwait(false);

            return incomeTypes!;
        }
        public async Task<DtoForIncomeType> GetIncomeTypeAsync(int incomeTypeId)
        {
            // A non-success status throws HttpRequestException rather than returning null.
            var incomeType = await httpClient.GetFromJsonAsync<DtoForIncomeType>($"scomsbilling/api/1/IncomeTypes/incometype?incomeTypeId={incomeTypeId}").ConfigureAwait(false);
            return incomeType!;
        }

        public async Task<Response> SubmitIncomeTypeAsync(DtoForIncomeType incomeType)
        {
            // The response status is ignored and the body is always deserialized, so a failed
            // submit surfaces only through the returned Response or a JsonException.
            HttpResponseMessage response = await httpClient.PostAsJsonAsync("/scomsbilling/api/1/IncomeTypes/submit", incomeType).ConfigureAwait(false);
            string context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            })!;
        }
    }
}
