/*
 * An enum with no named members, so every value, including the default 0, has no name.
 */
namespace CYRODEX.Shared.Crm;

public enum NoteType
{
}
