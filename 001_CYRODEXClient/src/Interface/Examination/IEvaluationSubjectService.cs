/*
 * Declares async calls that maintain evaluation subjects, map them to classes by exam type, office
 * and year, and read and submit per-student evaluation entries.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms.Examinations;

namespace CYRODEX.Client.Interface.Examination;

public interface IEvaluationSubjectService
{
    Task<List<DtoForEvaluationSubject>> GetEvaluationsSubjectsAsync();
    Task<DtoForEvaluationSubject> GetEvaluationSubjectAsync(short evaluationId);
    Task<Response> SubmitEvaluationSubjectAsync(DtoForEvaluationSubject subject);
    Task<List<DtoForEvaluationSubjectClassEntry>> GetEvaluationSubjectClassAsync(int examTypeId, int classId, int officeId, int yearId);
    /// <summary>
    /// Class mappings and student entries are sent as lists, so several rows go in one call.
    /// </summary>
    Task<Response> SubmitEvaluationClassSubjectAsync(List<DtoForEvaluationSubjectClassEntry> classSubject);
    Task<List<DtoForStudentsEvaluationDetail>> GetEvaluationEntryAsync(int examTypeId, int classId, int sectionId, int subjectId, int officeId, int yearId);
    Task<Response> SubmitEvaluationEntryAsync(List<DtoForStudentsEvaluationDetail> evaluationDetail);
}
