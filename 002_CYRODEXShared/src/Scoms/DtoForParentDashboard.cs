/*
 * Holds the parent names, both mobile numbers and the address shown for one ParentId.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForParentDashboard
{
    public string FatherName { get; set; }
    public string MotherName { get; set; }
    public string MobileNo { get; set; }
    public int ParentId { get; set; }
    public string MotherMobileNo { get; set; }
    public string Address { get; set; }
}
