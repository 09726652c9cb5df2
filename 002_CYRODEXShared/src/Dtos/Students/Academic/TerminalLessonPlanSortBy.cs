/*
 * Columns that terminal lesson plans can be sorted by, named after their display fields;
 * ClassName, value 0, is the default.
 */
namespace CYRODEX.Shared.Dtos.Students.Academic;

public enum TerminalLessonPlanSortBy
{
    ClassName,
    SectionName,
    GroupName,
    SubjectName,
    TeacherName,
    ExamTypeName,
    Lesson,
    ProjectWork,
    Experiment,
    EstimatedPeriod
}
