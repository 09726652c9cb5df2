/*
 * Client for evaluation subjects: defining a subject, assigning subjects to a class for an exam
 * type, and entering evaluation details for each student. Reads go through GetFromJsonAsync and
 * throw HttpRequestException on a non-success status. Each submit POSTs its DTO or list as JSON
 * and deserializes the reply into the shared Response type without checking the status code. An
 * error reply is therefore only usable if the server sends it in that shape. The constructor sets
 * the auth header through HttpClientHelper, as EvaluationService does.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms.Examinations;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.Examination
{
    public class EvaluationSubjectService : IEvaluationSubjectService
    {
        private readonly HttpClient httpClient;
        private readonly ILocalStorageService localStorageService;

        public EvaluationSubjectService(HttpClient httpClient, ILocalStorageService localStorageService = null)
        {
            this.httpClient = httpClient;
            this.localStorageService = localStorageService;
            HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
        }

        /// <inheritdoc>
        public async Task<List<DtoForEvaluationSubject>> GetEvaluationsSubjectsAsync() =>
            await httpClient.GetFromJsonAsync<List<DtoForEvaluationSubject>>($"examination/api/1/EvaluationSubject/getevaluations").ConfigureAwait(false);

        /// <summary>
        /// Fetches one subject by its short evaluationId. A JSON null body returns null rather than
        /// throwing.
        /// </summary>
        public async Task<DtoForEvaluationSubject> GetEvaluationSubjectAsync(short evaluationId) =>
            await httpClient.GetFromJsonAsync<DtoForEvaluationSubject>($"examination/api/1/EvaluationSubject/getevaluation?evaluationId={evaluationId}").ConfigureAwait(false);

        /// <inheritdoc>
        public async Task<Response> SubmitEvaluationSubjectAsync(DtoForEvaluationSubject subject)
        {
            // No status check: a failed POST still has its body read and parsed, so the result
            // depends on what the server sends back on error.
            var response = await httpClient.PostAsJsonAsync("/examination/api/1/EvaluationSubject/submitevaluation", subject).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            // A new JsonSerializerOptions is built on each call; case-insensitive names map
            // camelCase replies onto Response, and invalid JSON throws JsonException.
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }


        /// <inheritdoc>
        public async Task<List<DtoForEvaluationSubjectClassEntry>> GetEvaluationSubjectClassAsync(int examTypeId, int classId, int officeId, int yearId) =>
            await httpClient.GetFromJsonAsync<List<DtoForEvaluationSubjectClassEntry>>($"examination/api/1/EvaluationSubject/getevaluationsubjectclas/getevaluationsubjectclass?examTypeId={examTypeId}&classId={classId}&&officeId={officeId}&yearId={yearId}").ConfigureAwait(false);

        /// <inheritdoc>
        public async Task<Response> SubmitEvaluationClassSubjectAsync(List<DtoForEvaluationSubjectClassEntry> classSubject)
        {
            // Sends every class-subject entry in one request; an empty list is still posted, as an
            // empty JSON array.
            var response = await httpClient.PostAsJsonAsync("/examination/api/1/EvaluationSubject/submitevaluationclasssubject", classSubject).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        /// <inheritdoc>
        public async Task<List<DtoForStudentsEvaluationDetail>> GetEvaluationEntryAsync(int examTypeId, int classId, int sectionId, int subjectId, int officeId, int yearId) =>
            await httpClient.GetFromJsonAsync<List<DtoForStudentsEvaluationDetail>>($"examination/api/1/EvaluationSubject/getevaluationdetails?examTypeId={examTypeId}&classId={classId}&sectionId={sectionId}&subjectId={subjectId}&officeId={officeId}&yearId={yearId}").ConfigureAwait(false);


        /// <inheritdoc>
        public async Task<Response> SubmitEvaluationEntryAsync(List<DtoForStudentsEvaluationDetail> evaluationDetail)
        {
            // Posts all student detail rows at once; the reply is parsed the same way as the other
            // submits.
            var response = await httpClient.PostAsJsonAsync("/examination/api/1/EvaluationSubject/submitevaluationdetails", evaluationDetail).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }
    }
}
