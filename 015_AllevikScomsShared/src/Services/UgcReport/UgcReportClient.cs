/*
 * Wraps an injected HttpClient to fetch and submit UGC report data as JSON over relative URLs
 * under pos/api/1/UgcReport, so the client's BaseAddress must already point at the server. Each
 * read method builds its query string from its arguments and deserializes the body with
 * GetFromJsonAsync, which throws on a non-success status. The one write method posts a marks entry
 * and reads back a Response. The methods keep no state besides the shared HttpClient and can be
 * called in any order.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using CYRODEX.Shared.Dtos.Scoms;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Dtos.Scoms.UgcReport;
using Allevik.Scoms.Shared.Interface.UgcReport;

namespace Allevik.Scoms.Shared.Services.UgcReport;
public class UgcReportClient : IUgcReportClient
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private HttpClient httpClient;

    public UgcReportClient(HttpClient httpClient)=> 
        this.httpClient = httpClient;

    /// <summary>
    /// Enum arguments are interpolated by name, so the default sends
    /// studentSummaryType=GenderSummary. officeId and classId default to 0 and are then sent as 0,
    /// not left out of the query.
    /// </summary>
    public async Task<IEnumerable<DtoForStudentEnrollment>> GetStudentEnrollmentReportAsync(int yearId, int officeId = 0, int classId= 0, StudentSummaryType studentSummaryType = StudentSummaryType.GenderSummary)
    {
        return await httpClient.GetFromJsonAsync<IEnumerable<DtoForStudentEnrollment>>($"pos/api/1/UgcReport/getstudentenrollmentreport?yearId={yearId}&officeId={officeId}&classId={classId}&studentSummaryType={studentSummaryType}").ConfigureAwait(false);
    }
    public async Task<IEnumerable<DtoForStaffEnrollment>> GetStaffEnrollmentReportAsync(int officeId = 0, StaffSummaryType staffSummaryType = StaffSummaryType.GenderSummary)
    {
        return await httpClient.GetFromJsonAsync<IEnumerable<DtoForStaffEnrollment>>($"pos/api/1/UgcReport/getstaffenrollmentreport?officeId={officeId}&staffSummaryType={staffSummaryType}").ConfigureAwait(false);
    }
    public async Task<DtoForBoardMarksEntry> GetBoardStudentMarksAsync(int yearId,int officeId,int classId,int examTypeId,int subjectId)
    {
       return await httpClient.GetFromJsonAsync<DtoForBoardMarksEntry>($"pos/api/1/UgcReport/getboardstudentmarks?yearId={yearId}&officeId={officeId}&classId={classId}&examTypeId={examTypeId}&subjectId={subjectId}").ConfigureAwait(false);
    }
    public async Task<Response> SubmitBoardStudentMarksAsync(DtoForBoardMarksEntry dtoForBoardMarksEntry)
    {
        // Unlike the GET methods, the status code is not checked here, so the body is read as a
        // Response whatever status the server returns.
        var response=await httpClient.PostAsJsonAsync<DtoForBoardMarksEntry>("pos/api/1/UgcReport/submitboardstudentmarks", dtoForBoardMarksEntry).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
    }
    public async Task<DtoForBoardEvaluationWrapper> GetBoardEvaluationReportAsync(int yearId, int officeId, int classId, int examTypeId)
    {
        return await httpClient.GetFromJsonAsync<DtoForBoardEvaluationWrapper>($"pos/api/1/UgcReport/getboardevaluationreport?yearId={yearId}&officeId={officeId}&classId={classId}&examTypeId={examTypeId}").ConfigureAwait(false);
    }
}
