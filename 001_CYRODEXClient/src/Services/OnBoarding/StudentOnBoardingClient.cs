/*
 * Wraps the entrance-form and institution endpoints of the scomsinfo service for student
 * onboarding. Writes send the DTO as JSON and parse the body into a Response whatever the status
 * code. Reads use GetFromJsonAsync and turn a 404 into null, so callers must treat null as not
 * found, while other error statuses still throw HttpRequestException. The constructor runs
 * HttpClientHelper.SetTokenInHeader once on the shared HttpClient before any call.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.OnBoarding;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms.StudentEntrance;

namespace CYRODEX.Client.Services.OnBoarding
{
    public class StudentOnBoardingClient : IStudentOnBoardingClient
    {
        private readonly HttpClient httpClient;
        /// <summary>
        /// May be null, since the constructor parameter defaults to null; in this class it is only
        /// passed on to the helper.
        /// </summary>
        private readonly ILocalStorageService localStorageService;

        public StudentOnBoardingClient(HttpClient httpClient, ILocalStorageService localStorageService=null)
        {
            this.httpClient = httpClient;
            this.localStorageService = localStorageService;

            HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
        }

        public async Task<Response> CreateEntranceFormAsync(DtoForStudentEntranceForm entranceForm)
        {
            // The leading slash makes this path resolve from the root of the HttpClient's
            // BaseAddress. The update path below has no leading slash and resolves relative to any
            // path in that base, so both reach the same place only when the base address has no
            // path.
            var response = await httpClient.PostAsJsonAsync("/scomsinfo/api/1/Entrance/create", entranceForm).ConfigureAwait(false);
            string context = await response.Content.ReadAsStringAsync();

            // A case-insensitive options object lets camelCase JSON fields bind to the Response
            // properties; the body is parsed even for error statuses, since the status code is not
            // checked.
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions{PropertyNameCaseInsensitive = true});
        }

        public async Task<Response> UpdateEntranceFormAsync(DtoForStudentEntranceForm entranceForm)
        {
            var response = await httpClient.PutAsJsonAsync("scomsinfo/api/1/Entrance/update", entranceForm).ConfigureAwait(false);
            string context = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions{PropertyNameCaseInsensitive = true});
        }

        public async Task<DtoForStudentEntranceForm> GetEntranceFormAsync(int studentId)
        {
            try
            {
                return await httpClient.GetFromJsonAsync<DtoForStudentEntranceForm>($"/scomsinfo/api/1/Entrance/getstudentbyid?studentId={studentId}").ConfigureAwait(false);
            }
            catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.NotFound)
            {
                // GetFromJsonAsync throws HttpRequestException on any non-success status; only 404
                // is caught here, so a 401 or 500 still propagates.
                return null;
            }
        }

        public async Task<DtoForStudentEntranceForm> GetEntranceFormAsync(string formNo, string mobileNo, string firstName, string lastName)
        {
            try
            {
                // Each text field is URL-encoded, so spaces, & or + in names and numbers cannot
                // split or change the query string.
                return await httpClient.GetFromJsonAsync<DtoForStudentEntranceForm>($"/scomsinfo/api/1/Entrance/trackrequest?formNo={WebUtility.UrlEncode(formNo)}&mobileNo={WebUtility.UrlEncode(mobileNo)}&firstName={WebUtility.UrlEncode(firstName)}&lastName={WebUtility.UrlEncode(lastName)}").ConfigureAwait(false);
            }
            catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
        }

        public async Task<List<DtoForStudentEntranceForm>> GetEntranceFormsAsync(short yearId, EntranceFormFilterBy filterBy= EntranceFormFilterBy.All)
        {
            try
            {
                // filterBy is written by its enum member name, so the default gives filterBy=All;
                // yearId goes in as a plain number.
                return await httpClient.GetFromJsonAsync<List<DtoForStudentEntranceForm>>($"/scomsinfo/api/1/Entrance/entranceforms?yearId={yearId}&filterBy={filterBy}").ConfigureAwait(false);
            }
            catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
            
        }

        public async Task<DtoForEntranceOverview> GetEntranceOverviewAsync(short yearId)
        {
            try
            {
                return await httpClient.GetFromJsonAsync<DtoForEntranceOverview>($"/scomsinfo/api/1/Entrance/entranceoverview?yearId={yearId}").ConfigureAwait(false);
            }
            catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
        }

        public async Task<Response> CreateInstitutionAsync(DtoForInstitution institution)
        {
            // Creation is sent with PUT, the same verb as the update, and differs from it only in
            // the route.
            var response = await httpClient.PutAsJsonAsync("/scomsinfo/api/1/Entrance/createinstitution", institution).ConfigureAwait(false);
            string context = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions{PropertyNameCaseInsensitive = true});
        }

        public async Task<Response> UpdateInstitutionAsync(DtoForInstitution institution)
        {
            var response = await httpClient.PutAsJsonAsync("/scomsinfo/api/1/Entrance/updateinstitution", institution).ConfigureAwait(false);
            string context = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions{PropertyNameCaseInsensitive = true});
        }

        public async Task<DtoForInstitution> GetInstitutionAsync(int institutionId)
        {
            try
            {
                return await httpClient
                    .GetFromJsonAsync<DtoForInstitution>($"/scomsinfo/api/1/Entrance/getinstitution?institutionId={institutionId}").ConfigureAwait(false);

            }
            catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
        
        }

        public async Task<List<DtoForInstitution>> GetInstitutionsAsync()
        {
            try
            {
                // A 404 yields null instead of an empty list, so callers must check for null
                // before iterating.
                return await httpClient.GetFromJsonAsync<List<DtoForInstitution>>("/scomsinfo/api/1/Entrance/getinstitutions").ConfigureAwait(false);
            }
            catch (HttpRequestException ex) when (ex.StatusCode==HttpStatusCode.NotFound)
            {
                return null;
            }
            
        }

        /// <summary>
        /// Sets an applicant's approval status (for example 3 once registered as a student).
        /// </summary>
        public async Task<Response> UpdateIsApprovedAsync(int id, int status)
        {
            // No request body is sent; id and status travel in the query, so setting id 12 to
            // status 3 calls updateisapproved?id=12&status=3.
            var response = await httpClient.PutAsync($"scomsinfo/api/1/Entrance/updateisapproved?id={id}&status={status}", null).ConfigureAwait(false);
            // Unlike the other writes, this reads the body with ReadFromJsonAsync, using the same
            // case-insensitive matching.
            return await response.Content.ReadFromJsonAsync<Response>(new JsonSerializerOptions { PropertyNameCaseInsensitive = true }).ConfigureAwait(false);
        }
    }

    
    
}
