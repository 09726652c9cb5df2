/*
 * Targets one object by id within an office and year, together with the acting staff id and a
 * deleted flag.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForDeleteObject
{
    public int ObjectId { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public int StaffId { get; set; }
    public bool IsDeleted { get; set; }
}
