/*
 * Manages mark derivation records through the examination API. One GET lists derivations for a
 * class, exam type, academic year and office. Three POSTs submit a list of derivations, delete the
 * records described by a DtoForDeleteObject, and move derivations into the next year. Each POST
 * reads the reply as text and deserializes it case-insensitively into the shared Response type, so
 * callers learn the outcome from that object and not from an exception. The constructor hands the
 * HttpClient and the optional local storage service to HttpClientHelper.SetTokenInHeader before
 * any call.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.Examination
{
    public class MarkDerivationClient : IMarkDerivationClient
    {
        private readonly HttpClient httpClient;
        private readonly ILocalStorageService localStorageService;

        public MarkDerivationClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
        {
            this.httpClient = httpClient;
            this.localStorageService = localStorageService;
            HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
        }

        public async Task<CYRODEX.Shared.Dtos.Response.Response> SubmitMarkDerivationAsync(List<DtoForMarkDerivation> markDerivations)
        {
            // The whole list goes in one request body, so the server receives every submitted row
            // at once.
            var response = await httpClient.PostAsJsonAsync("/examination/api/1/MarkDerivation/submit", markDerivations).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            // A new JsonSerializerOptions is built per call, and case-insensitive matching lets
            // camelCase JSON fill the Response's properties.
            return System.Text.Json.JsonSerializer.Deserialize<CYRODEX.Shared.Dtos.Response.Response>(context, new System.Text.Json.JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }
        /// <summary>
        /// With classId 5, examTypeId 2, aYearId 7 and officeId 1, the request becomes
        /// "derivations?classId=5&amp;examTypeId=2&amp;aYearId=7&amp;officeId=1". A non-success
        /// status makes GetFromJsonAsync throw.
        /// </summary>
        public async Task<List<DtoForMarkDerivation>> GetMarkDerivationAsync(short classId, short examTypeId, short aYearId, short officeId)
        {
            return await httpClient.GetFromJsonAsync<List<DtoForMarkDerivation>>
                ($"examination/api/1/MarkDerivation/derivations?classId={classId}&examTypeId={examTypeId}&aYearId={aYearId}&officeId={officeId}").ConfigureAwait(false);
        }
        public async Task<CYRODEX.Shared.Dtos.Response.Response> DeleteMarkDerivationAsync(DtoForDeleteObject deleteObject)
        {
            // Deletion is sent as a POST with the DtoForDeleteObject as its JSON body, not as an
            // HTTP DELETE.
            var response = await httpClient.PostAsJsonAsync("/examination/api/1/MarkDerivation/delete", deleteObject).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return System.Text.Json.JsonSerializer.Deserialize<CYRODEX.Shared.Dtos.Response.Response>(context, new System.Text.Json.JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }

        public async Task<CYRODEX.Shared.Dtos.Response.Response> MoveMarkDerivationToNextYearAsync(DtoForMoveRecords moveRecords)
        {
            // The move is a single POST. Which records move, and to which year, is carried
            // entirely by the DtoForMoveRecords body.
            var response = await httpClient.PostAsJsonAsync("/examination/api/1/MarkDerivation/movederivationstonextyear", moveRecords).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return System.Text.Json.JsonSerializer.Deserialize<CYRODEX.Shared.Dtos.Response.Response>(context, new System.Text.Json.JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }
    }
}
