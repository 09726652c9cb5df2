/*
 * Wraps the examination API's class-subject, class-period and teacher-subject endpoints. Each
 * method builds a URL from its arguments, sends one request through the injected HttpClient and
 * turns the JSON reply into shared DTOs. Read methods call GetFromJsonAsync and return the
 * deserialized body directly. Write methods post, put or delete, then deserialize the reply body
 * into a Response using case-insensitive property matching. The only shared state is the
 * HttpClient, which the constructor passes through SetTokenInHeader once, so every later call goes
 * out through that prepared client.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace CYRODEX.Client.Services.Examination
{
    public class ClassSubjectService : IClassSubjectService
    {
        private readonly HttpClient httpClient;
        private readonly ILocalStorageService? localStorageService;

        /// <summary>
        /// The local storage service may be null. It is stored and handed to SetTokenInHeader
        /// before this instance makes any request, so whatever that helper sets on the client
        /// applies to every call below.
        /// </summary>
        public ClassSubjectService(HttpClient httpClient, ILocalStorageService? localStorageService = null)
        {
            this.httpClient = httpClient;
            this.localStorageService = localStorageService;
            httpClient.SetTokenInHeader(localStorageService);
        }

        public async Task<Response> SubmitClassSubjectAsync(DtoForClassSubject classSubject)
        {
            // The body is read and deserialized without checking the status code, so the Response
            // reflects whatever JSON the server sends. The leading slash resolves the path from
            // the host root of BaseAddress, while paths without it resolve relative to
            // BaseAddress's own path.
            var response = await httpClient.PostAsJsonAsync("/examination/api/1/ClassSubject/submitclasssubject", classSubject).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            // A new JsonSerializerOptions is built on each call. PropertyNameCaseInsensitive lets
            // camelCase JSON keys fill PascalCase properties.
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        /// <summary>
        /// The three ClassSubjectsAsync overloads are picked by argument count and each hits its
        /// own endpoint: year only, year and class, or year, class and exam type. GetFromJsonAsync
        /// throws HttpRequestException on a non-success status, so a failure surfaces as an
        /// exception rather than an empty list.
        /// </summary>
        public async Task<List<DtoForClassSubject>> ClassSubjectsAsync(short ayearId)
        {
            return await httpClient.GetFromJsonAsync<List<DtoForClassSubject>>($"examination/api/1/ClassSubject/classsubjects?yearId={ayearId}").ConfigureAwait(false);
        }

        public async Task<DtoForClassSubject> ClassSubjectInfoAsync(short id)
        {
            return await httpClient.GetFromJsonAsync<DtoForClassSubject>($"examination/api/1/ClassSubject/classsubjectinfo?id={id}").ConfigureAwait(false);
        }

        public async Task<List<DtoForClassSubject>> ClassSubjectsAsync(short ayearId, short classId)
        {
            return await httpClient.GetFromJsonAsync<List<DtoForClassSubject>>($"examination/api/1/ClassSubject/classsubjectbyclass?yearId={ayearId}&classId={classId}").ConfigureAwait(false);
        }

        public async Task<List<DtoForClassSubject>> ClassSubjectsAsync(short ayearId, short classId, short examTypeId)
        {
            return await httpClient.GetFromJsonAsync<List<DtoForClassSubject>>($"examination/api/1/ClassSubject/classsubjectbyexamtype?yearId={ayearId}&classId={classId}&examTypeId={examTypeId}").ConfigureAwait(false);
        }

        public async Task<List<DtoForClassSubject>> ClassWiseSubjectAsync(short classId, short yearId, short officeId)
        {
            // The arguments here run class, year, office, while ClassSubjectsAsync takes the year
            // first. All of them are short, so swapping two of them still compiles and silently
            // queries the wrong rows.
            return await httpClient.GetFromJsonAsync<List<DtoForClassSubject>>($"examination/api/1/ClassSubject/classwisesubects?classId={classId}&yearId={yearId}&officeId={officeId}").ConfigureAwait(false);
        }

        public async Task<Response> DeleteClassSubjectAsync(short classId, short subjectId, short yearId, short officeId, short levelId)
        {
            // The row to delete is identified only by the five keys in the query string, and no
            // request body is sent.
            var response = await httpClient.DeleteAsync($"examination/api/1/ClassSubject/deleteclasssubject?classId={classId}&subjectId={subjectId}&yearId={yearId}&officeId={officeId}&levelId={levelId}").ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public async Task<Response> UpdateClassSubjectAsync(List<DtoForUpdateClassSubect> classSubjects)
        {
            // The whole list goes out as one JSON array in a single PUT, so an empty list sends
            // [].
            var response = await httpClient.PutAsJsonAsync("/examination/api/1/ClassSubject/updateclasssubject",classSubjects).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public async Task<List<DtoForOptionalSubjects>> OptionalClassSubjectsAsync(short classId, short yearId, short officeId)
        {
            return await httpClient.GetFromJsonAsync<List<DtoForOptionalSubjects>>($"examination/api/1/ClassSubject/optionalclasssubjects?classId={classId}&yearId={yearId}&officeId={officeId}").ConfigureAwait(false);
        }

        public async Task<List<StudentClassPeriodDto>> GetClassPeriodListAsync(int classId)
        {
            // This call goes to the StudentClass controller and takes an int class id. A value
            // such as 40000 fits here but would not fit the short-typed class ids used by the
            // other methods.
            return await httpClient.GetFromJsonAsync<List<StudentClassPeriodDto>>($"examination/api/1/StudentClass/listclassperiod?classId={classId}").ConfigureAwait(false);
        }

        /// <summary>
        /// The single-item overload posts to submitclassperiod. The list overload below posts to
        /// submitclassperiods, and the argument type decides which one runs.
        /// </summary>
        public async Task<Response> SaveClassPeriodAsync(StudentClassPeriodDto classPeriod)
        {
            var response = await httpClient.PostAsJsonAsync("/examination/api/1/StudentClass/submitclassperiod", classPeriod).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public async Task<Response> SaveClassPeriodAsync(List<StudentClassPeriodDto> classPeriods)
        {
            var response = await httpClient.PostAsJsonAsync("/examination/api/1/StudentClass/submitclassperiods", classPeriods).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public async Task<List<DtoForTeacherSubject>> GetClassSubjectsPeriodAsync(short classId, short sectionId, short officeId, short yearId)
        {
            return await httpClient.GetFromJsonAsync<List<DtoForTeacherSubject>>($"examination/api/1/ClassSubject/getclasssubjectperiod?classId={classId}&sectionId={sectionId}&officeId={officeId}&yearId={yearId}").ConfigureAwait(false);
        }

        public async Task<Response> SubmitTeacherSubjectsAsync(DtoForTeacherSubject subjects)
        {
            var response = await httpClient.PostAsJsonAsync("/examination/api/1/ClassSubject/submitteachersubject", subjects).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public async Task<Response> DeleteTeacherSubjectsAsync(int id)
        {
            // The teacher-subject link is deleted by its own int id, not by the class and subject
            // keys used in DeleteClassSubjectAsync.
            var response = await httpClient.DeleteAsync($"/examination/api/1/ClassSubject/deleteteachersubject?id={id}").ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public async Task<Response> MoveClassSubjectsToNextYearAsync(DtoForMoveRecords moveRecords)
        {
            // The whole DtoForMoveRecords is posted as the body, and the server decides which
            // records move.
            var response = await httpClient.PostAsJsonAsync("/examination/api/1/ClassSubject/moveclasssubjectstonextyear",moveRecords).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }
    }
}
