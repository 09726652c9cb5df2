/*
 * Declares a class with no members, so it carries no data.
 */
namespace CYRODEX.Shared.Dtos.Address;

public class DtoForGetDistrictsByState
{
}
