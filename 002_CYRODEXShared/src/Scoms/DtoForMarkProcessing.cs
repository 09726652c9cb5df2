/*
 * Request and status record for processing the marks of a class, exam type and section. It tracks
 * progress, dates, and publish and issue flags.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForMarkProcessing
{
    public int OfficeId { get; set; }
    public short ClassId { get; set; }
    public short ExamTypeId { get; set; }
    public short SectionId { get; set; }
    public int AyearId { get; set; }
    public bool AttendanceDerived { get; set; }
    public bool PassedBy { get; set; }
    public short UserId { get; set; }
    public string TemplateType { get; set; }
    public bool IsDefault { get; set; }
    public CYRODEX.Shared.Enum.RequestStatus RequestStatus { get; set; }
    public decimal CompletionPercentage { get; set; }
    public DateTime ProcessedDate { get; set; }
    public DateTime ProcessCompletedDate { get; set; }
    /// <summary>
    /// A single string that sits beside the short SectionId; its format is set by whoever fills it.
    /// </summary>
    public string SectionIds { get; set; }
    public bool IsPublished { get; set; }
    public bool IsIssued { get; set; }
    /// <summary>
    /// A Guid, unlike the int and string request ids in the bulk invoice records.
    /// </summary>
    public System.Guid RequestId { get; set; }
    public int StudentId { get; set; }
    public bool IsUiRequest { get; set; }
    public bool IsCh { get; set; }
}
