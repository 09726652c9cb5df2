/*
 * One attendance row per student and exam type, with school days, present days and a percentage.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForSchoolAttendance
{
    public int Sno { get; set; }
    public int StudentId { get; set; }
    public string StudentName { get; set; }
    public int RollNo { get; set; }
    public short ClassId { get; set; }
    public short ExamTypeId { get; set; }
    public short SchoolDays { get; set; }
    public short PresentDays { get; set; }
    public short AyearId { get; set; }
    public short OfficeId { get; set; }
    public string SectionName { get; set; }
    
    /// <summary>
    /// A plain settable value; nothing here computes it from SchoolDays and PresentDays, so whoever
    /// fills the row sets it.
    /// </summary>
    public decimal Percentage { get; set; }
}
