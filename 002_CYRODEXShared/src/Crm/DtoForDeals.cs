/*
 * A class with no members, so instances carry no data.
 */
namespace CYRODEX.Shared.Crm;

public class DtoForDeals
{
}
