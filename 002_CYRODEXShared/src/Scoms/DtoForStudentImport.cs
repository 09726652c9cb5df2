/*
 * Bundles one imported student: basic personal fields, year, admission year and office ids, a list
 * of student details, a parent, and an account transaction in the shape of
 * DtoForTransactionProcessing.
 */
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
    public List<DtoForStudentDetail> StudentDetails { get; set; }
    public DtoForParent Parent { get; set; }
    public DtoForTransactionProcessing StudentAccount { get; set; }
}
