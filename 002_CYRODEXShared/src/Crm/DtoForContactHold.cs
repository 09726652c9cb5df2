/*
 * Declares a class with no members, so it carries no data.
 */
namespace CYRODEX.Shared.Crm;

public class DtoForContactHold
{
}
