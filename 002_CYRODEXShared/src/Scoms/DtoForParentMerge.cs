/*
 * Carries the two parent ids in a merge: the destination and the one to delete.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForParentMerge
{
    public int DestinationParentId { get; set; }
    public int ToDeleteParentId { get; set; }
}
