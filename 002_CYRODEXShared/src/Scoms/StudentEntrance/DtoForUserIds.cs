/*
 * An empty class: it has no members, so an instance holds nothing.
 */
namespace CYRODEX.Shared.Scoms.StudentEntrance;

public class DtoForUserIds
{
}
