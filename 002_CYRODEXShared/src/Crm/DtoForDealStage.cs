/*
 * Declares a class with no members, so it holds nothing.
 */
namespace CYRODEX.Shared.Crm;

public class DtoForDealStage
{
}
