namespace CYRODEX.Shared.Scoms;

public class DtoForStudentImport
{
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Dob { get; set; }
    public string Gender { get; set; }
    public int YearId { get; set; }
    public int AdmYearID { get; set; }
    public int OfficeId { get; set; }
    public string StudentDetails { get; set; }
    public string Parent { get; set; }
    public string StudentAccount { get; set; }
}
