/*
 * Declares an empty class, so instances carry no fields.
 */
namespace CYRODEX.Shared.Crm;

public class DtoForCrmNote
{
}
