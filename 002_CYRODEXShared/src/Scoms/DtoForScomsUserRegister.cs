/*
 * Carries a user registration for a tenant: names, contact details, the password pair, a parent
 * link, linked students and roles. The Required and DataType attributes feed model validation and
 * input hints.
 */
using System.ComponentModel.DataAnnotations;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.Scoms;

public class DtoForScomsUserRegister : ClientTenant
{
    public string FirstName { get; set; }
    public string LastName { get; set; }
    [DataType(DataType.EmailAddress)]
    public string Email { get; set; }
    /// <summary>
    /// Required, unlike Email, which carries only a DataType hint and gets no format check.
    /// </summary>
    [Required]
    [DataType(DataType.PhoneNumber)]
    public string MobileNo { get; set; }
    public int ParentId { get; set; }
    public Guid TenantId { get; set; }
    public List<int> StudentIds { get; set; }
    [Required]
    [DataType(DataType.Password)]
    public string Password { get; set; }
    [Required]
    public string ComparePassword { get; set; }
    public bool IsFather { get; set; }
    public List<RolesOfUser> RolesOfUser { get; set; }
}
