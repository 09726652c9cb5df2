/*
 * Wraps the Activities endpoints of the scomsinfo API. Two GET calls decode JSON into activity
 * DTOs, and one POST sends an activity and parses the reply into a Response. All three use the
 * HttpClient given to the constructor, which is first passed with the local storage to
 * HttpClientHelper.SetTokenInHeader.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;


namespace CYRODEX.Client.Services.Students
{
    public class ActivityClient: IActivityClient
    {
        private readonly HttpClient httpClient;
        private readonly ILocalStorageService localStorageService;
        public ActivityClient(HttpClient httpClient, ILocalStorageService localStorageService=null)
        {
            this.httpClient = httpClient;
            this.localStorageService = localStorageService;
            HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
        }

        /// <summary>
        /// GetFromJsonAsync throws HttpRequestException on a non-success status and returns null
        /// when the body is JSON null, hence the nullable result.
        /// </summary>
        public async Task<List<DtoForActivities>?> ActivitiesAsync(int studentId)
        {
            return await httpClient.GetFromJsonAsync<List<DtoForActivities>>(
                $"scomsinfo/api/1/Activities/getactivities?StudentId={studentId}").ConfigureAwait(false);
        }

        public async Task<DtoForActivities?> ActivityAsync(int activityId)
        {
            return await httpClient.GetFromJsonAsync<DtoForActivities>(
                $"scomsinfo/api/1/Activities/getactivity?activityid={activityId}").ConfigureAwait(false);
        }
        public async Task<Response> SubmitActivityAsync(DtoForActivities activity)
        {
            var response= await httpClient.PostAsJsonAsync(
                    "scomsinfo/api/1/Activities/submitactivities", activity).ConfigureAwait(false);
            // The body is parsed whatever the status code, so an error reply is read as a Response
            // too; case-insensitive matching lets camelCase JSON fill the properties.
            var context=await response.Content.ReadAsStringAsync();
            return System.Text.Json.JsonSerializer.Deserialize<Response>(context,new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

    }
}
