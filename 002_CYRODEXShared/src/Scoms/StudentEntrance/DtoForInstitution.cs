/*
 * One institution's profile: a short IId, name, principal name, address, PBoxNo, PPhoneNo, email,
 * and the OfficeId and YearId it belongs to.
 */
namespace CYRODEX.Shared.Scoms.StudentEntrance;

public class DtoForInstitution
{
    public short IId { get; set; }
    public string Name { get; set; }
    public string PrincipalName { get; set; }
    public string Address { get; set; }
    public string PBoxNo { get; set; }
    public string PPhoneNo { get; set; }
    public string Email { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
}
