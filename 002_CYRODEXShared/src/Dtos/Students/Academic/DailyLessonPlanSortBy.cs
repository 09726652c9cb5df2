/*
 * Columns that daily lesson plans can be sorted by; Class, value 0, is the default.
 */
namespace CYRODEX.Shared.Dtos.Students.Academic;

public enum DailyLessonPlanSortBy
{
    Class,
    Section,
    Group,
    Subject,
    Teacher,
    Lesson,
    TeachingMaterials,
    TeachingMethodology,
    Objectives,
    Evaluation
}
