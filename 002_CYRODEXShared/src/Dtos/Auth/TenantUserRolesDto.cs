namespace CYRODEX.Shared.Dtos.Auth;

public class TenantUserRolesDto
{
    public int RoleId { get; set; }
    public int UserId { get; set; }
    public int TenantId { get; set; }
    public DateTime CreatedDate { get; set; }
    public Guid CreatedBy { get; set; }
    public DateTime UpdatedDate { get; set; }
    public Guid UpdatedBy { get; set; }
    public bool IsActive { get; set; }
}
