/*
 * Wraps the backend's examination evaluation endpoints as typed async calls on one HttpClient. The
 * constructor passes that client to HttpClientHelper to set the auth header, so every later
 * request carries whatever header that call set up. Most methods build a GET query string from
 * their arguments and let GetFromJsonAsync deserialize the reply. The filter call and the
 * multiple-exam ledger overload POST a JSON body instead. Error handling differs by method: most
 * let a failed status reach the caller as HttpRequestException, while the yearly-progress and
 * filter calls turn some failures into null.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.Examinations;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.Examination
{
    public class EvaluationService : IEvaluationService
    {
        /// <summary>
        /// Relative paths such as "examination/api/1/..." below resolve against this client's
        /// BaseAddress.
        /// </summary>
        private readonly HttpClient httpClient;
        private readonly ILocalStorageService localStorageService;

        /// <summary>
        /// localStorageService defaults to null, so the service can be built without storage; the
        /// value, null or not, is passed on to HttpClientHelper unchanged.
        /// </summary>
        public EvaluationService(HttpClient httpClient, ILocalStorageService localStorageService = null)
        {
            this.httpClient = httpClient;
            this.localStorageService = localStorageService;
            HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
        }

        /// <inheritdoc />
        public async Task<List<DtoForMarkSheetMaster>> GetStudentResultAsync(int studentId, short classId, short yearId, short officeId) =>
            await httpClient.GetFromJsonAsync<List<DtoForMarkSheetMaster>>($"examination/api/1/Evaluation/viewresult?studentId={studentId}&classId={classId}&yearId={yearId}&officeId={officeId}").ConfigureAwait(false);

        /// <inheritdoc />
        public async Task<List<DtoForMarkSheetMaster>> GetYearlyProgressAsync(int studentId, short officeId)
        {
            // Catches every exception and returns null: a non-success status (GetFromJsonAsync
            // throws HttpRequestException), a network failure, malformed JSON or a cancellation
            // all look the same to the caller as an empty answer.
            try {
                return await httpClient.GetFromJsonAsync<List<DtoForMarkSheetMaster>>($"examination/api/1/Evaluation/yearlyprogress?studentId={studentId}&officeId={officeId}").ConfigureAwait(false);
                }
            catch(Exception) {
                return null;
            }
        }

        /// <inheritdoc />
        public async Task<List<DtoForGradeSheet>> ProgressRepostsAsync(short yearId, short officeId, short examTypeId, short classId, short sectionId = 0) =>
            await httpClient.GetFromJsonAsync<List<DtoForGradeSheet>>($"examination/api/1/Evaluation/progressreports?yearId={yearId}&officeId={officeId}&examTypeId={examTypeId}&classId={classId}&sectionId={sectionId}").ConfigureAwait(false);

        /// <inheritdoc />
        public async Task<DtoForGradeSheet> ProgressRepostAsync(short yearId, short officeId, short examTypeId, int studentId) =>
            await httpClient.GetFromJsonAsync<DtoForGradeSheet>($"examination/api/1/Evaluation/progressreport?yearId={yearId}&officeId={officeId}&examTypeId={examTypeId}&studentId={studentId}").ConfigureAwait(false);

        /// <inheritdoc />
        public async Task<List<DtoForEvaluationDash>> GetEvaluationDashAsync(short yearId, short officeId, short examTypeId, short classId, short sectionId = 0, bool showDues = false) =>
            await httpClient.GetFromJsonAsync<List<DtoForEvaluationDash>>($"examination/api/1/Evaluation/evaluationreports?yearId={yearId}&officeId={officeId}&examTypeId={examTypeId}&classId={classId}&sectionId={sectionId}&showDues={showDues}").ConfigureAwait(false);

        /// <inheritdoc />
        public async Task<List<DtoForEvaluationDash>> StudentsEvaluationsFilterAsync(DtoForEvaluationFilter evaluationFilter)
        {
            try
            {
                // PostAsJsonAsync does not throw on an error status code, so the status is checked
                // by hand below.
                var response = await httpClient.PostAsJsonAsync("examination/api/1/Evaluation/filterevaluationreports", evaluationFilter).ConfigureAwait(false);
                // Any 4xx or 5xx reply gives null rather than an exception.
                if (!response.IsSuccessStatusCode)
                    return null;

                // Only 200 is parsed. Other 2xx codes such as 204 NoContent pass the check above,
                // skip this block and fall through to the final return null.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var context = await response.Content.ReadAsStringAsync();
                    // Case-insensitive matching lets camelCase JSON fill the PascalCase DTO
                    // properties. A body that is not valid JSON throws JsonException, which the
                    // catch below does not handle.
                    return JsonSerializer.Deserialize<List<DtoForEvaluationDash>>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                }

            }
            catch (HttpRequestException e) {
                // Transport-level failures land here. Whatever the status, the method ends with
                // null, so this branch and the fall-through give the same result.
                if (e.StatusCode is HttpStatusCode.NoContent)
                {
                    return null;
                }
            }
            // Reached for success codes other than 200 and for every caught HttpRequestException.
            return null;

        }

        /// <inheritdoc />
        public async Task<List<DtoForShortEvaluation>> GetShortEvaluationAsync(int masterId, short yearId, short officeId, short examtypeId, ResultFilter resultFilter) =>
            await httpClient.GetFromJsonAsync<List<DtoForShortEvaluation>>($"examination/api/1/Evaluation/shortevaluation?masterId={masterId}&yearId={yearId}&officeId={officeId}&examtypeId={examtypeId}&resultFilter={resultFilter}").ConfigureAwait(false);

        /// <inheritdoc />
        public async Task<object> GetStudentEvaluationAsync(short examTypeId, short classId, short sectionId, short officeId, int yearId, bool isGrade, int masterId)
        {
            // isGrade is formatted with ToString, so the query carries True or False.
            // Deserializing into object yields a JsonElement that the caller must read itself.
            return await httpClient.GetFromJsonAsync<object>($"examination/api/1/Evaluation/studentevaluation?examTypeId={examTypeId}&classId={classId}&sectionId={sectionId}&officeId={officeId}&yearId={yearId}&isGrade={isGrade}&masterId={masterId}").ConfigureAwait(false);
        }
        /// <inheritdoc />
        public async Task<object> GetStudentEvaluationLedgerAsync(short examTypeId, short classId, short sectionId, short officeId, int yearId, bool isGrade, int masterId)
        {
            // Same query shape as the call above, aimed at the ledger endpoint. The overload below
            // POSTs a request DTO instead and returns the HttpResponseMessage boxed as object,
            // with the body not parsed.
            return await httpClient.GetFromJsonAsync<object>($"examination/api/1/Evaluation/studentevaluationledger?examTypeId={examTypeId}&classId={classId}&sectionId={sectionId}&officeId={officeId}&yearId={yearId}&isGrade={isGrade}&masterId={masterId}").ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<object> GetStudentEvaluationLedgerAsync(DtoForMultipleExamLedgerRequest request) =>
        await httpClient.PostAsJsonAsync("examination/api/1/Evaluation/studentmultipleexamevaluation", request).ConfigureAwait(false);

        /// <summary>
        /// Takes int ids where the sibling calls take short. The whole marks reply is deserialized
        /// into one EvaluationWrapperDto, and a non-success status throws HttpRequestException.
        /// </summary>
        public async Task<EvaluationWrapperDto> GetStudentEvaluationMarksAsync(int classId, int sectionId, int examTypeId, int yearId, int officeId)
        {
            return await httpClient.GetFromJsonAsync<EvaluationWrapperDto>($"examination/api/1/Evaluation/getevaluationmark?classId={classId}&sectionId={sectionId}&examTypeId={examTypeId}&yearId={yearId}&officeId={officeId}").ConfigureAwait(false);
        }
    }
}
