/*
 * Configures an exam type for a class with a review window, a publish date and an active flag,
 * plus audit fields and display names.
 */
namespace CYRODEX.Shared.Scoms.Examinations;

public class DtoForExaminationSetup
{
    /// <summary>
    /// These dates are strings, while the audit times below are DateTime values, which default to
    /// DateTime.MinValue when unset.
    /// </summary>
    public string ReviewStartDate { get; set; }
    public string ReviewEndDate { get; set; }
    public string PublishedDate { get; set; }
    public bool IsActive { get; set; }
    public short ExamTypeId { get; set; }
    public int ClassId { get; set; }
    public int Id { get; set; }
    /// <summary>
    /// Holds several class ids beside the single ClassId, and is null until assigned.
    /// </summary>
    public List<int> ClassIds { get; set; }
    public int CreatedBy { get; set; }
    public DateTime CreatedDateTime { get; set; }
    public int LastUpdatedBy { get; set; }
    public DateTime LastUpdatedDateTime { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public string ClassName { get; set; }
    public string ExaminationType { get; set; }
}
