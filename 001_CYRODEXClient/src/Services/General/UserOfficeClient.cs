/*
 * Manages which offices a user is linked to through the general API's UserOffice endpoints: list
 * by user id, add a link and remove one. As in ClassSubjectService, the constructor runs
 * SetTokenInHeader on the HttpClient before any call. Add and delete both send a DtoForUserOffice
 * and read the reply into a Response. Delete builds its request by hand because it needs a JSON
 * body.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace CYRODEX.Client.Services.General
{
    public class UserOfficeClient : IUserOfficeClient
    {
        private readonly HttpClient httpClient;
        private readonly ILocalStorageService? localStorageService;

        public UserOfficeClient(HttpClient httpClient, ILocalStorageService? localStorageService = null)
        {
            this.httpClient = httpClient;
            this.localStorageService = localStorageService;
            httpClient.SetTokenInHeader(localStorageService);
        }

        public async Task<List<DtoForUserOffice>> GetUserOfficesAsync(short scomsUserId)
        {
            return await httpClient.GetFromJsonAsync<List<DtoForUserOffice>>($"general/api/1/UserOffice/getuseroffices?scomsUserId={scomsUserId}").ConfigureAwait(false);
        }

        public async Task<Response> SubmitUserOfficeAsync(DtoForUserOffice userOffice)
        {
            // PostAsJsonAsync serializes with web defaults, so property names go out in camelCase.
            var response = await httpClient.PostAsJsonAsync("general/api/1/UserOffice/adduseroffice", userOffice).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        /// <summary>
        /// HttpClient.DeleteAsync has no content parameter, so the request message is assembled
        /// manually and sent with SendAsync. JsonSerializer.Serialize uses default options here, so
        /// property names keep their declared casing, unlike the camelCase sent by
        /// SubmitUserOfficeAsync.
        /// </summary>
        public async Task<Response> DeleteFromUserOfficeAsync(DtoForUserOffice userOffice)
        {
            // Serialize the object to JSON
            string jsonContent = JsonSerializer.Serialize(userOffice);
            // Create the DELETE request with content
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri("general/api/1/UserOffice/deleteuseroffice", UriKind.Relative),
                Content = new StringContent(jsonContent, Encoding.UTF8, "application/json") // Explicitly set JSON content
            };

            // Send the request
            var response = await httpClient.SendAsync(request).ConfigureAwait(false);
            // The relative Uri needs the client's BaseAddress to be set, or SendAsync throws
            // InvalidOperationException. The status code is not checked before the body is
            // deserialized.
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }
    }
}
