/*
 * Declares async report reads for student enrollment, staff enrollment and board evaluation, plus
 * reading and submitting board marks entries for a class, exam type and subject.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Dtos.Scoms.UgcReport;

namespace Allevik.Scoms.Shared.Interface.UgcReport;

public interface IUgcReportClient
{
    /// <summary>
    /// Office, class and summary type default to zero when omitted, and the summary type enum then
    /// takes its zero value.
    /// </summary>
    Task<IEnumerable<DtoForStudentEnrollment>> GetStudentEnrollmentReportAsync(int yearId, int officeId = 0,
        int classId = 0, StudentSummaryType studentSummaryType = 0);
    /// <summary>
    /// Office and staff summary type likewise default to zero.
    /// </summary>
    Task<IEnumerable<DtoForStaffEnrollment>> GetStaffEnrollmentReportAsync(int officeId = 0,
         StaffSummaryType staffSummaryType = 0);

    Task<DtoForBoardMarksEntry> GetBoardStudentMarksAsync(int yearId, int officeId, int classId, int examTypeId,
        int subjectId);

    Task<Response> SubmitBoardStudentMarksAsync(DtoForBoardMarksEntry dtoForBoardMarksEntry);

    Task<DtoForBoardEvaluationWrapper> GetBoardEvaluationReportAsync(int yearId, int officeId, int classId,
        int examTypeId);
}
