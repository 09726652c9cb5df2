/*
 * Declares an empty class; it carries no data.
 */
namespace CYRODEX.Shared.Ticket;

public class DtoForCaseReAssign
{
}
