/*
 * One office profile for a tenant: organisation id, name and type, country, short code, address
 * and its formatting direction, logo and picture base links, display flags, PgMerchantId, PgAppId
 * and PgAppName, colour settings and the user's office details.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Tenant;

public class DtoForTenantOfficesProfile
{
    public string OrgnId { get; set; }
    public string OrgnName { get; set; }
    public CYRODEX.Shared.Enum.OrgnTypes OrgnType { get; set; }
    public int CountryId { get; set; }
    public string ShortCode { get; set; }
    public string Address { get; set; }
    public CYRODEX.Shared.Enum.FormattingDirection AddressFormatting { get; set; }
    public string LogoUrl { get; set; }
    public string ProfilePictureBaseUrl { get; set; }
    public bool ShowAttendanceTime { get; set; }
    public bool UseSlider { get; set; }
    /// <summary>
    /// RefId is nullable, so an office may have no reference id.
    /// </summary>
    public int? RefId { get; set; }
    public string PgMerchantId { get; set; }
    public string PgAppId { get; set; }
    public string PgAppName { get; set; }
    public DateTime ParentModifyDate { get; set; }
    public string ColorConfigs { get; set; }
    public List<CYRODEX.Shared.Scoms.DtoForOfficeDetail> UserOfficeDetails { get; set; }
}
