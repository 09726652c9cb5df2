/*
 * Holds one scholarship type for a tenant, with description, creation and update times and users,
 * and an IsDeleted flag; Type and ScholarshipType both hold text.
 */
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.Scoms;

public class DtoForScholarshipType : ClientTenant
{
    public int Id { get; set; }
    public string Type { get; set; }
    public string Description { get; set; }
    public DateTime CreatedDateTime { get; set; }
    public DateTime UpdatedDateTime { get; set; }
    public short CreatedBy { get; set; }
    
    public short UpdatedBy { get; set; }
    
    public bool IsDeleted { get; set; }
    public string ScholarshipType { get; set; }
}
