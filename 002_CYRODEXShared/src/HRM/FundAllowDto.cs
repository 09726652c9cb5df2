/*
 * Defines a fund or allowance tied to an account for one office and year, with its kind, its
 * active, taxable and deduct flags, and audit stamps.
 */
namespace CYRODEX.Shared.HRM;

public class FundAllowDto
{
    public string Fund { get; set; }
    /// <summary>
    /// AccountId is short here but int in FundAllowFormDto, so copying an id from the form needs a
    /// narrowing cast.
    /// </summary>
    public short AccountId { get; set; }
    public bool IsActive { get; set; }
    public bool IsTaxable { get; set; }
    public CYRODEX.Shared.Enum.FundAllowTypes AllowTypes { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public string Name { get; set; }
    public string Type { get; set; }
    public string TenantId { get; set; }
    public short ModifiedBy { get; set; }
    public DateTime ModifiedDateTime { get; set; }
    public short CreatedBy { get; set; }
    public DateTime CreatedDateTime { get; set; }
    public bool IsDeduct { get; set; }
}
