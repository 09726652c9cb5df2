/*
 * A class without members, so its instances carry no data.
 */
namespace CYRODEX.Shared.Crm;

public class DtoForProfileHold
{
}
