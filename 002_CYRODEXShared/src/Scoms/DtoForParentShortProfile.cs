/*
 * Condensed parent summary: father and mother full names, a student display name and a free-text
 * Others string.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForParentShortProfile
{
    public int ParentId { get; set; }
    public string FatherFullName { get; set; }
    public string MotherFullName { get; set; }
    public string StudentDisplayName { get; set; }
    public string Others { get; set; }
}
