/*
 * Reads and saves exam type definitions through the examination API. One POST submits a single
 * exam type and returns the server's Response. Several GETs fetch one type by id, or a list of
 * types that is unfiltered, filtered by level, or filtered by student and year. The constructor
 * prepares the shared HttpClient once before any of these calls run.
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
    public class ExamTypeService : IExamTypeService
    {
        private readonly HttpClient httpClient;
        private readonly ILocalStorageService localStorageService;

        /// <summary>
        /// The local storage service may be null because of the default. It is only passed on to
        /// HttpClientHelper.SetTokenInHeader here.
        /// </summary>
        public ExamTypeService(HttpClient httpClient, ILocalStorageService localStorageService = null)
        {
            this.httpClient = httpClient;
            this.localStorageService = localStorageService;
            HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
        }

        public async Task<CYRODEX.Shared.Dtos.Response.Response> SubmitExamTypeAsync(DtoForExamType examType)
        {
            var response = await httpClient.PostAsJsonAsync("/examination/api/1/ExamTypes/submitexamtype", examType).ConfigureAwait(false);
            // The body is read as text and deserialized case-insensitively, so camelCase JSON
            // fills the Response's properties. An empty body makes Deserialize throw a
            // JsonException.
            var context = await response.Content.ReadAsStringAsync();
            return System.Text.Json.JsonSerializer.Deserialize<CYRODEX.Shared.Dtos.Response.Response>(context, new System.Text.Json.JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }

        public async Task<DtoForExamType> GetExamTypeAsync(short id)
        {
            // Unlike the POST, this path has no leading slash, so HttpClient resolves it relative
            // to the path of its BaseAddress.
            return await httpClient.GetFromJsonAsync<DtoForExamType>
                ($"examination/api/1/ExamTypes/examtype?Id={id}").ConfigureAwait(false);
        }

        public async Task<List<DtoForExamType>> GetAllExamTypesAsync()
        {
            return await httpClient.GetFromJsonAsync<List<DtoForExamType>>
                ($"examination/api/1/ExamTypes/examtypes").ConfigureAwait(false);
        }
        /// <summary>
        /// The overloads are chosen by argument types. One short argument selects this level
        /// filter, so level 3 requests "examtypesbylevel?levelId=3".
        /// </summary>
        public async Task<List<DtoForExamType>> GetAllExamTypesAsync(short levelId)
        {
            return await httpClient.GetFromJsonAsync<List<DtoForExamType>>
                ($"examination/api/1/ExamTypes/examtypesbylevel?levelId={levelId}").ConfigureAwait(false);
        }
        /// <summary>
        /// This overload takes an int student id and a short year id and sends both as query
        /// values.
        /// </summary>
        public async Task<List<DtoForExamType>> GetAllExamTypesAsync(int studentId, short yearId)
        {
            return await httpClient.GetFromJsonAsync<List<DtoForExamType>>
                ($"examination/api/1/ExamTypes/examtypesbystudentandyear?studentId={studentId}&yearId={yearId}").ConfigureAwait(false);
        }

    }
}
