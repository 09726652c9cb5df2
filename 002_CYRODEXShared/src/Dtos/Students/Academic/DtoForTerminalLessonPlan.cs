/*
 * One terminal lesson plan for a class, section, group, exam type and subject: lesson, experiment,
 * project work and EstimatedPeriod, plus display names, approval status and earlier edits.
 */
namespace CYRODEX.Shared.Dtos.Students.Academic;

public class DtoForTerminalLessonPlan
{
    public string TeacherName { get; set; }
    public string ApprovalStatus { get; set; }
    /// <summary>
    /// EditDataLogs nests this same type and starts empty, so a plan without edits holds an empty
    /// list rather than null.
    /// </summary>
    public List<DtoForTerminalLessonPlan> EditDataLogs { get; set; } = [];
    public int LessonPlanID { get; set; }
    public int TeacherId { get; set; }
    public int OfficeId { get; set; }
    public int CreatedBy { get; set; }
    public int LastUpdatedBy { get; set; }
    public int ClassId { get; set; }
    public int SectionId { get; set; }
    public int GroupId { get; set; }
    public int ExamTypeId { get; set; }
    public int SubjectId { get; set; }
    public string Lesson { get; set; }
    /// <summary>
    /// EstimatedPeriod is nullable here, unlike the int in DtoForYearlyLessonPlan, so a missing
    /// value stays null instead of 0.
    /// </summary>
    public int? EstimatedPeriod { get; set; }
    public string Experiment { get; set; }
    public int Id { get; set; }
    public string ProjectWork { get; set; }
    public int TotalCount { get; set; }
    public string SubmissionDateInfo { get; set; }
    public string ClassName { get; set; }
    public string SubjectName { get; set; }
    public bool IsModified { get; set; }
    public string SectionName { get; set; }
    public string GroupName { get; set; }
    public string ExamTypeName { get; set; }
}
