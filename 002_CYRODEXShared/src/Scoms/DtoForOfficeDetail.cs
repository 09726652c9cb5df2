/*
 * Describes one office with contact details, a type from the AcademicOfficeType enum and map
 * coordinates as doubles.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Scoms;

public class DtoForOfficeDetail
{
    public short OfficeId { get; set; }
    public string Name { get; set; }
    public string Address { get; set; }
    public string PhoneNo { get; set; }
    public CYRODEX.Shared.Enum.AcademicOfficeType TypeId { get; set; }
    /// <summary>
    /// Nullable, so null is allowed when there is no ApprovedBy value, while the other numeric
    /// fields default to zero when unset.
    /// </summary>
    public short? ApprovedBy { get; set; }
    public int IOfficeID { get; set; }
    public int vOfficeID { get; set; }
    public string PanNo { get; set; }
    public decimal RebetPer { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
}
