/*
 * Carries a print template's page settings together with the student, exam, class and school
 * values that fill it, so one object describes both the layout and a single record to print.
 */
namespace CYRODEX.Shared.General;

public class TemplateMasterDto
{
    /// <summary>
    /// Paper size, template type and the dimensions are short numbers, and no enum here limits
    /// which values are valid.
    /// </summary>
    public short PaperSize { get; set; }
    public short TemplateHeight { get; set; }
    public short TemplateWidth { get; set; }
    public string TemplateImageUrl { get; set; }
    public short PageMargin { get; set; }
    public int AyearId { get; set; }
    public short TemplateType { get; set; }
    public bool IsDefault { get; set; }
    public string RequestStatus { get; set; }
    public bool IsPublished { get; set; }
    public bool IsIssued { get; set; }
    public string Email { get; set; }
    public string ProfilePictureSign { get; set; }
    public string ProfilePicture { get; set; }
    public string Name { get; set; }
    public string Address { get; set; }
    public string ClassName { get; set; }
    public string GroupName { get; set; }
    public string SectionName { get; set; }
    /// <summary>
    /// RollNo and DOB are strings here, unlike the numeric roll numbers in other DTOs, so their
    /// values print exactly as given.
    /// </summary>
    public string RollNo { get; set; }
    public string DOB { get; set; }
    public string FatherName { get; set; }
    public string PrimaryContact { get; set; }
    public string PrimaryContactNum { get; set; }
    public string SubjectName { get; set; }
    public string StartTime { get; set; }
    public string BsDate { get; set; }
    public string SymbolNo { get; set; }
    public string OfficeCode { get; set; }
    public string SchoolName { get; set; }
    public string UserYear { get; set; }
    public int ExamTypeID { get; set; }
    public string BusStopName { get; set; }
    public string ValidTill { get; set; }
    public int StudentId { get; set; }
    /// <summary>
    /// Id, StudentId and the class, section and group ids are ints, while MasterId is short, so an
    /// int MasterId copied from TemplateDetailDto must fit in 32767.
    /// </summary>
    public int Id { get; set; }
    public int BusStopId { get; set; }
    public int ClassId { get; set; }
    public int SectionID { get; set; }
    public int GroupID { get; set; }
    public short MasterId { get; set; }
    /// <summary>
    /// ReportPerPage is a plain int, and a zero or negative value is not rejected here.
    /// </summary>
    public int ReportPerPage { get; set; }
    public string TemplateName { get; set; }
    public string Orientation { get; set; }
}
