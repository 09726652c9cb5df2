/*
 * One staff group lookup row: id, name and active flag.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForScomsStaffGroup
{
    public int GroupId { get; set; }
    public string GroupName { get; set; }
    public bool IsActive { get; set; }
}
