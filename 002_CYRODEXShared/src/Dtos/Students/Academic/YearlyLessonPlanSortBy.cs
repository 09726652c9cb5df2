/*
 * Lists the columns a yearly lesson plan listing can sort by, numbered in declared order from
 * Class = 0 to Period = 6.
 */
namespace CYRODEX.Shared.Dtos.Students.Academic;

public enum YearlyLessonPlanSortBy
{
    Class,
    Section,
    Group,
    Subject,
    Teacher,
    Lesson,
    Period
}
