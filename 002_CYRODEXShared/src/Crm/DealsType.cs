/*
 * An enum whose single member, Current, is also its default value 0.
 */
namespace CYRODEX.Shared.Crm;

public enum DealsType
{
    Current
}
