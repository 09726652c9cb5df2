/*
 * An empty class; its instances carry no fields or data.
 */
namespace CYRODEX.Shared.Crm;

public class DtoForCrmTask
{
}
