/*
 * One district given by id and name, with the StateId it belongs to.
 */
namespace CYRODEX.Shared.Dtos.Address;

public class DtoForGetAllDistricts
{
    public int DistrictId { get; set; }
    public string DistrictName { get; set; }
    public int StateId { get; set; }
}
