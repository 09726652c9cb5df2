/*
 * A class with no members, so it holds no data.
 */
namespace CYRODEX.Shared.Crm;

public class DtoForCrmProfile
{
}
