/*
 * A class with no members; its instances hold no data.
 */
namespace CYRODEX.Shared.Crm;

public class DtoForCrmContactProfile
{
}
