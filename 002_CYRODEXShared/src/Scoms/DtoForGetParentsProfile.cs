/*
 * Empty class that declares no members.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForGetParentsProfile
{
}
