namespace CYRODEX.Shared.Dtos.Address;

public class DtoForGetAllMunicipalities
{
}
