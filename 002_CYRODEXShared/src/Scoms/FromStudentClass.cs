/*
 * A student's current class, year and office, used as the source placement in
 * DtoForStudentUpgrade.
 */
namespace CYRODEX.Shared.Scoms;

public class FromStudentClass
{
    public int ClassId { get; set; }
    public int YearId { get; set; }
    public int OfficeId { get; set; }
}
