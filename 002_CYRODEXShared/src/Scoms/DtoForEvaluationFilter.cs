using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Scoms;

public class DtoForEvaluationFilter
{
    public int YearId { get; set; }
    public int OfficeId { get; set; }
    public int ClassId { get; set; }
    public int SectionId { get; set; }
    public int ExamTypeId { get; set; }
    public ResultFilter ResultFilter { get; set; }
    public PublishFilterType PublishFilter { get; set; }
    public string GpaFilter { get; set; }
    public CYRODEX.Shared.Enum.FilterType? GpaFilterType { get; set; }
    public CYRODEX.Shared.Enum.FilterType? DueFilterType { get; set; }
    public string DueFilter { get; set; }
}
