/*
 * Carries the values printed on an exam admit card as flat fields: student, class, exam and
 * subject schedule, office details, and codes such as QrCode and BarCode.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForAdmitCard
{
    public int TypeId { get; set; }
    public int LevelId { get; set; }
    public int ClassID { get; set; }
    public bool IsActive { get; set; }
    public string ProfilePicture { get; set; }
    public string ExamSymbolNo { get; set; }
    public string Ch { get; set; }
    public int Id { get; set; }
    public string BsDate { get; set; }
    public bool IsApplicable { get; set; }
    public string SubjectName { get; set; }
    public string StartTime { get; set; }
    public int ExamTypeID { get; set; }
    public string PrintDate { get; set; }
    public string ExamType { get; set; }
    public string UserName { get; set; }
    public string QrCode { get; set; }
    /// <summary>
    /// RollNo is short here, so a roll number above 32767 cannot be held.
    /// </summary>
    public short RollNo { get; set; }
    public string ClassName { get; set; }
    public string SectionName { get; set; }
    public string Dob { get; set; }
    public string BarCode { get; set; }
    public string StudentName { get; set; }
    /// <summary>
    /// Class and ClassName, StudentName and UserName, and SymbolNo and ExamSymbolNo are separate
    /// fields, and nothing here keeps each pair in step.
    /// </summary>
    public string Class { get; set; }
    public string SymbolNo { get; set; }
    public string FatherName { get; set; }
    public string ProfilePictureSign { get; set; }
    public string Address { get; set; }
    public string OfficeCode { get; set; }
    public string OfficeName { get; set; }
    /// <summary>
    /// UserYear is an int here but a string in TemplateMasterDto, so copying between them needs a
    /// conversion.
    /// </summary>
    public int UserYear { get; set; }
    public string IssueDate { get; set; }
    public string UniqueIdentity { get; set; }
    public string ParentName { get; set; }
    public string MobileNo { get; set; }
}
