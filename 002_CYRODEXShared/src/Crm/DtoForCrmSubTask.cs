/*
 * Declares a class without members; instances carry no data.
 */
namespace CYRODEX.Shared.Crm;

public class DtoForCrmSubTask
{
}
