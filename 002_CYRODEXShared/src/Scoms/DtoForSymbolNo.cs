/*
 * One symbol number record for a student in an exam: exam type, office, year, class, room, roll,
 * name and section, with Prefix, CH and Heading text.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForSymbolNo
{
    public string Status { get; set; }
    public string SymbolNo { get; set; }
    public string Heading { get; set; }
    public int ExamTypeID { get; set; }
    public int OfficeID { get; set; }
    public int AyearID { get; set; }
    public int ClassId { get; set; }
    public int RoomNo { get; set; }
    public string Prefix { get; set; }
    public string CH { get; set; }
    public string FullName { get; set; }
    public string SectionName { get; set; }
    /// <summary>
    /// RollNo is an int here but a string in several other student DTOs.
    /// </summary>
    public int RollNo { get; set; }
}
