/*
 * Profile card for one student: name, photo, dues amount, academic history list and a list of
 * components from the Auth DTOs.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForStudentsProfile
{
    public List<CYRODEX.Shared.Dtos.Auth.DtoForComponents> Components { get; set; }
    public string Photo { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public int StudentID { get; set; }
    public List<DtoForStudentAcademicHistory> AcademicHistories { get; set; }
    public decimal DuesAmount { get; set; }
}
