/*
 * Holds the values a student certificate can show: student and parent names, address, admission
 * year and class, board exam results, character, and the issue and print dates in paired forms.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class CertificateDto
{
    public int StudentId { get; set; }
    public string IssuedDate { get; set; }
    public string IssuedDateAdBs { get; set; }
    public string StudentName { get; set; }
    public string FatherName { get; set; }
    public string MotherName { get; set; }
    public string Address { get; set; }
    public string AdmissionYear { get; set; }
    public string ClassName { get; set; }
    public string MissMaster { get; set; }
    /// <summary>
    /// SheHe, HerHis and HerHim each come with a Lower twin, so pronoun text for the student is
    /// held in two forms and a template can insert whichever it needs directly.
    /// </summary>
    public string SheHe { get; set; }
    public string LowerSheHe { get; set; }
    public string HerHis { get; set; }
    public string LowerHerHis { get; set; }
    public string HerHim { get; set; }
    public string LowerHerHim { get; set; }
    public string SonDaughter { get; set; }
    public string Dob { get; set; }
    public string EmisNo { get; set; }
    public string ParentName { get; set; }
    public string PrintDate { get; set; }
    public string PrintDateBsAd { get; set; }
    public string DobAd { get; set; }
    public string ProfilePicture { get; set; }
    public string RefNo { get; set; }
    /// <summary>
    /// Exam and board fields, from ExamType through PassedYear, are all strings, so PerGpa,
    /// Division and the years arrive as text rather than numbers.
    /// </summary>
    public string ExamType { get; set; }
    public string BoardDesc { get; set; }
    public string RegNo { get; set; }
    public string SymbolNo { get; set; }
    public string TranscriptNo { get; set; }
    public string PerGpa { get; set; }
    public string Division { get; set; }
    public string PassedYear { get; set; }
    public string YearAd { get; set; }
    public string YearBs { get; set; }
    public string Character { get; set; }
    public string BoardType { get; set; }
    public string ClassCode { get; set; }
    /// <summary>
    /// Id and Type sit beside StudentId, so a row carries its own id as well as the student's.
    /// </summary>
    public int Id { get; set; }
    public string Type { get; set; }
}
