namespace CYRODEX.Shared.Scoms;

public class DtoForStudentsProfile
{
    public string Components { get; set; }
    public string Photo { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public int StudentID { get; set; }
    public string AcademicHistories { get; set; }
}
