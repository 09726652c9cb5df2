/*
 * One state entry: a StateId paired with its StateName text.
 */
namespace CYRODEX.Shared.Dtos.Address;

public class DtoForGetAllStates
{
    public int StateId { get; set; }
    public string StateName { get; set; }
}
