/*
 * Returns the outcome of an authentication: the IsAuthSuccessful flag with a Message, the Token
 * and RefreshToken, user name and email fields, and optional profiles for staff, parents, offices
 * and tenants.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class DtosForOrgnAuthResponse
{
    /// <summary>
    /// Members marked nullable, such as OrgnId, ParentId, OfficeId and the profile objects, can be
    /// left null, so readers should check them before use.
    /// </summary>
    public Guid? OrgnId { get; set; }
    public CYRODEX.Shared.Tenant.DtoForTenantOfficesProfile? TenantOfficesProfile { get; set; }
    public string? UserId { get; set; }
    public CYRODEX.Shared.HRM.StaffMainDto? EmployeeInfo { get; set; }
    public CYRODEX.Shared.Scoms.DtoForScomsUserOffice? ScomsUserOffice { get; set; }
    public string RefreshToken { get; set; }
    public bool IsAuthSuccessful { get; set; }
    public List<DtoForUserTenants>? UserTenants { get; set; }
    public string Message { get; set; }
    public string UserName { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public int? ParentId { get; set; }
    public string EmailAddress { get; set; }
    public CYRODEX.Shared.Scoms.DtoForStaffInfo? ScomsStaffProfile { get; set; }
    public string Token { get; set; }
    public CYRODEX.Shared.Scoms.DtoForParentShortProfile? ParentProfile { get; set; }
    public CYRODEX.Shared.Scoms.DtoForParent? Parent { get; set; }
    public short? OfficeId { get; set; }
}
