/*
 * Carries address and lookup fields together: TypeId, VdcId, ZoneId and DistrictId with an address
 * text, AyearId and SYear, the class by id and name, and numbering fields.
 */
namespace CYRODEX.Shared.Dtos.Address;

public class DtoFoGetAddress
{
    public int TypeId { get; set; }
    public int VdcId { get; set; }
    public int ZoneId { get; set; }
    public int DistrictId { get; set; }
    public string Address { get; set; }
    public int AyearId { get; set; }
    public string SYear { get; set; }
    public int ClassId { get; set; }
    public string ClassName { get; set; }
    public int IId { get; set; }
    public string Name { get; set; }
    /// <summary>
    /// Numbering is a flag kept beside Number and GeneratedNumber, which are both strings; IId and
    /// Id are separate integer ids.
    /// </summary>
    public bool Numbering { get; set; }
    public string DistrictName { get; set; }
    public int Id { get; set; }
    public string Number { get; set; }
    public string SubLocation { get; set; }
    public string Location { get; set; }
    public string GeneratedNumber { get; set; }
}
