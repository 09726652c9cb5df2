/*
 * Holds the filters, free-text search, sort choice and paging values for a yearly lesson plan
 * listing; ids and paging values left unset stay 0.
 */
namespace CYRODEX.Shared.Dtos.Students.Academic;

public class YearlyLessonPlanFilter
{
    public int ClassId { get; set; }
    public int SectionId { get; set; }
    public int GroupId { get; set; }
    public int SubjectId { get; set; }
    public string GlobalSearch { get; set; }
    public int PageNumber { get; set; }
    /// <summary>
    /// Left unset, SortBy is Class, because Class is the enum's first member and has the value 0.
    /// </summary>
    public YearlyLessonPlanSortBy SortBy { get; set; }
    public CYRODEX.Shared.Enum.SortType SortType { get; set; }
    public int PageSize { get; set; }
    public int OfficeId { get; set; }
    public int TeacherId { get; set; }
}
