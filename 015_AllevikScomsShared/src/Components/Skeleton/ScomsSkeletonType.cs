/*
 * Placeholder shapes for a skeleton: Circle (0) or Rectangle (1).
 */
namespace Allevik.Scoms.Shared.Components.Skeleton
{
    public enum ScomsSkeletonType
    {
        Circle,
        Rectangle
    }
}
