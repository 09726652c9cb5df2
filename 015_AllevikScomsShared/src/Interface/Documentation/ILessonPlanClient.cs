/*
 * Contract for yearly, terminal and daily lesson plans. Each level has the same four operations:
 * list by filter, read by int id, submit and delete. Every level uses its own DTO and filter type,
 * so the regions are parallel but their types are not interchangeable.
 */
using CYRODEX.Shared.Dtos.Documentation;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Dtos.Students.Academic;

namespace Allevik.Scoms.Shared.Interface.Documentation;

public interface ILessonPlanClient
{
    #region Yearly Lesson Plan
    /// <summary>
    /// The filter type decides which plans are returned, and the result is nullable.
    /// </summary>
    Task<IEnumerable<DtoForYearlyLessonPlan>?> GetYearlyLessonPlansAsync(YearlyLessonPlanFilter lessonPlanFilter);
    Task<DtoForYearlyLessonPlan?> GetYearlyLessonPlanAsync(int id);
    /// <summary>
    /// Submit takes the whole plan DTO and reports the outcome through a Response, as delete does
    /// below.
    /// </summary>
    Task<Response> SubmitYearlyLessonPlanAsync(DtoForYearlyLessonPlan lessonPlan);
    Task<Response> DeleteYearlyLessonPlanAsync(int id);
    #endregion

    #region Terminal Lesson Plan
    Task<IEnumerable<DtoForTerminalLessonPlan>?> GetTerminalLessonPlansAsync(TerminalLessonPlanFilter lessonPlanFilter);
    Task<DtoForTerminalLessonPlan?> GetTerminalLessonPlanAsync(int id);
    Task<Response> SubmitTerminalLessonPlanAsync(DtoForTerminalLessonPlan lessonPlan);
    Task<Response> DeleteTerminalLessonPlanAsync(int id);
    #endregion

    #region Daily Lesson Plan
    Task<IEnumerable<DtoForDailyLessonPlan>?> GetDailyLessonPlansAsync(DailyLessonPlanFilter lessonPlanFilter);
    Task<DtoForDailyLessonPlan?> GetDailyLessonPlanAsync(int id);
    Task<Response> SubmitDailyLessonPlanAsync(DtoForDailyLessonPlan lessonPlan);
    Task<Response> DeleteDailyLessonPlanAsync(int id);
    #endregion
}
