/*
 * Criteria for filtering evaluation results by year, office, class, section, exam type, result,
 * publish state, GPA and dues.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Scoms;

public class DtoForEvaluationFilter
{
    public int YearId { get; set; }
    public int OfficeId { get; set; }
    /// <summary>
    /// Nullable, so an unset class or section stays distinct from 0.
    /// </summary>
    public short? ClassId { get; set; }
    public short? SectionId { get; set; }
    public int ExamTypeId { get; set; }
    public ResultFilter ResultFilter { get; set; }
    public PublishFilterType PublishFilter { get; set; }
    /// <summary>
    /// GpaFilter and DueFilter are created on construction, so their properties can be set without
    /// a null check; the matching filter-type enums stay nullable.
    /// </summary>
    public GpaFilter GpaFilter { get; set; } = new GpaFilter();
    public CYRODEX.Shared.Enum.FilterType? GpaFilterType { get; set; }
    public CYRODEX.Shared.Enum.FilterType? DueFilterType { get; set; }
    public DueFilter DueFilter { get; set; } = new DueFilter();
}
