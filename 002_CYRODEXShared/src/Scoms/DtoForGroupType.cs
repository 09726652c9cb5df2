/*
 * Group entry tied to a class and an office, with a short id and an active flag.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForGroupType
{
    public short GroupID { get; set; }
    public string GroupType { get; set; }
    public short ClassID { get; set; }
    public int OfficeId { get; set; }
    public bool IsActive { get; set; }
}
