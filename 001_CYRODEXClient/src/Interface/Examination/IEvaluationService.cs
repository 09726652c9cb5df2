/*
 * Declares async reads for exam results: a student's marks and yearly progress, progress reports,
 * evaluation dashboards and filters, short evaluations, and evaluation ledgers.
 */
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms.Examinations;

namespace CYRODEX.Client.Interface.Examination;

public interface IEvaluationService
{
    Task<List<DtoForMarkSheetMaster>> GetStudentResultAsync(int studentId, short classId, short yearId, short officeId);
    Task<List<DtoForMarkSheetMaster>> GetYearlyProgressAsync(int studentId, short officeId);
    //progress repost
    Task<List<DtoForGradeSheet>> ProgressRepostsAsync(short yearId, short officeId, short examTypeId, short classId, short sectionId = 0);
    Task<DtoForGradeSheet> ProgressRepostAsync(short yearId, short officeId, short examTypeId, int studentId);
    /// <summary>
    /// showDues defaults to false, so callers must pass true to change that flag.
    /// </summary>
    Task<List<DtoForEvaluationDash>> GetEvaluationDashAsync(short yearId, short officeId, short examTypeId, short classId, short sectionId = 0, bool showDues = false);
    Task<List<DtoForEvaluationDash>> StudentsEvaluationsFilterAsync(DtoForEvaluationFilter evaluationFilter);
    Task<List<DtoForShortEvaluation>> GetShortEvaluationAsync(int masterId, short yearId, short officeId, short examtypeId, ResultFilter resultFilter);
    /// <summary>
    /// These calls return a nullable dynamic, so callers get no compile-time shape and must check
    /// for null before use.
    /// </summary>
    Task<dynamic?> GetStudentEvaluationAsync(short examTypeId, short classId, short sectionId, short officeId, int yearId, bool isGrade, int masterId);
    Task<dynamic?> GetStudentEvaluationLedgerAsync(short examTypeId, short classId, short sectionId, short officeId, int yearId, bool isGrade, int masterId);
    /// <summary>
    /// This overload takes one request DTO in place of the separate filter arguments.
    /// </summary>
    Task<dynamic?> GetStudentEvaluationLedgerAsync(DtoForMultipleExamLedgerRequest request);
    Task<EvaluationWrapperDto?> GetStudentEvaluationMarksAsync(int classId, int sectionId, int examTypeId, int yearId, int officeId);
}
