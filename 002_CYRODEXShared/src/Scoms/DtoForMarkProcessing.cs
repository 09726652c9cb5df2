namespace CYRODEX.Shared.Scoms;

public class DtoForMarkProcessing
{
    public int OfficeId { get; set; }
    public short ClassId { get; set; }
    public short ExamTypeId { get; set; }
    public short SectionId { get; set; }
    public int AyearId { get; set; }
    public string AttendanceDerived { get; set; }
    public string PassedBy { get; set; }
    public short UserId { get; set; }
    public int ClassID { get; set; }
    public string TemplateType { get; set; }
    public bool IsDefault { get; set; }
    public string RequestStatus { get; set; }
    public bool IsPublished { get; set; }
    public bool IsIssued { get; set; }
    public int RequestId { get; set; }
    public int StudentId { get; set; }
}
