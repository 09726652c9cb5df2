/*
 * Changes a student's active state for a year, with a drop date and reason. IsActive is a string
 * here.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForUpdateStudentStatus
{
    public int StudentID { get; set; }
    public short YearId { get; set; }
    public string TenantId { get; set; }
    public string DropDate { get; set; }
    public string IsActive { get; set; }
    public string Reason { get; set; }
}
