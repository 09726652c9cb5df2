/*
 * Declares a class with no members, so it filters nothing.
 */
namespace CYRODEX.Shared.Crm;

public class FollowUpFilter
{
}
