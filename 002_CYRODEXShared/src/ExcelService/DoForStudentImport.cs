/*
 * Besides the student's own details, each row carries guardian names and contacts, fee amounts,
 * year, office and location fields, so a consumer gets family, fee and location data from one
 * object.
 */
namespace CYRODEX.Shared.ExcelService;

/// <summary>
/// One student row read from an import workbook; every cell is kept as text except the roll number.
/// </summary>
public class DoForStudentImport
{
    /// <summary>
    /// Holds the tenant the imported row belongs to, as text.
    /// </summary>
    public string TenantId { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    /// <summary>
    /// Unlike the other fields, this one must hold a whole number, so roll number text that is not
    /// numeric cannot be stored here as it is.
    /// </summary>
    public int RollNo { get; set; }
    public string ClassName { get; set; }
    public string SectionName { get; set; }
    public string ShiftName { get; set; }
    public string GroupType { get; set; }
    public string BusStop { get; set; }
    /// <summary>
    /// The date of birth stays in whatever text format the workbook held, so it must be parsed
    /// before any date comparison or arithmetic.
    /// </summary>
    public string Dob { get; set; }
    public string Gender { get; set; }
    public string FatherFirstName { get; set; }
    public string FatherLastName { get; set; }
    public string MotherFirstName { get; set; }
    public string MotherLastName { get; set; }
    public string FatherContactNo { get; set; }
    public string MotherContactNo { get; set; }
    public string TelephoneNo { get; set; }
    /// <summary>
    /// DuesAmount and AdvancePay are text, so they must be parsed before any arithmetic, and a
    /// blank cell needs its own handling.
    /// </summary>
    public string DuesAmount { get; set; }
    public string AdvancePay { get; set; }
    public string Year { get; set; }
    public string Office { get; set; }
    public string Zone { get; set; }
    public string District { get; set; }
    public string Vdc { get; set; }
}
