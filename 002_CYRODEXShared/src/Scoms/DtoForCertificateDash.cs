/*
 * Wide, flat row for a certificate listing, with no nested types. It combines issue data, student
 * identity, exam results and board details in one object.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForCertificateDash
{
    /// <summary>
    /// A plain int that is separate from the BoardType enum below, so the two values are
    /// independent of each other.
    /// </summary>
    public int Type { get; set; }
    public string IssuedDate { get; set; }
    public int StudentId { get; set; }
    public short AdmYearId { get; set; }
    public string RegNo { get; set; }
    public string SymbolNo { get; set; }
    public short ClassId { get; set; }
    /// <summary>
    /// YearBs, YearAd, IssuedDate and Dob are all strings, so any calendar conversion has to happen
    /// outside this class.
    /// </summary>
    public string YearBs { get; set; }
    public string YearAd { get; set; }
    public string Address { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string EmisNo { get; set; }
    public short UserId { get; set; }
    public int OfficeId { get; set; }
    public CYRODEX.Shared.Enum.BoardType BoardType { get; set; }
    public string BoardDesc { get; set; }
    public int ExamTypeId { get; set; }
    public int PassedYearId { get; set; }
    public string TranscriptNo { get; set; }
    /// <summary>
    /// Decimal, so the stored value is exact; no range is enforced here.
    /// </summary>
    public decimal PerGpa { get; set; }
    public string PDivision { get; set; }
    public string ChaDetail { get; set; }
    public string RefNo { get; set; }
    public string StudentName { get; set; }
    public string FatherName { get; set; }
    public string MotherName { get; set; }
    public string ExamType { get; set; }
    public string AdmissionYear { get; set; }
    public string PassedYear { get; set; }
    public string ClassName { get; set; }
    public CYRODEX.Shared.Enum.GenderTypes Gender { get; set; }
    public string Dob { get; set; }
    public string ProfilePicture { get; set; }
    public int Id { get; set; }
    public string ClassCode { get; set; }
}
