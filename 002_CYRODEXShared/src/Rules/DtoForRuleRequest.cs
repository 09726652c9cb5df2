/*
 * Declares a class with no members, so an instance carries no values.
 */
namespace CYRODEX.Shared.Rules;

public class DtoForRuleRequest
{
}
