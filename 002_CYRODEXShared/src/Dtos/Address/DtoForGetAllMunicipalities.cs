/*
 * One municipality entry, given by its VdcName and VdcId values.
 */
namespace CYRODEX.Shared.Dtos.Address;

public class DtoForGetAllMunicipalities
{
    public string VdcName { get; set; }
    public int VdcId { get; set; }
}
