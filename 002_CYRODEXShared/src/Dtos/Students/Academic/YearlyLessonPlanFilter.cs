namespace CYRODEX.Shared.Dtos.Students.Academic;

public class YearlyLessonPlanFilter
{
    public int ClassId { get; set; }
    public int SectionId { get; set; }
    public int GroupId { get; set; }
    public int SubjectId { get; set; }
    public string GlobalSearch { get; set; }
    public int PageNumber { get; set; }
    public string SortBy { get; set; }
    public string SortType { get; set; }
    public string PageSize { get; set; }
}
