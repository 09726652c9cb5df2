/*
 * Skeleton animations: Pulse (0, the default value) or Wave (1).
 */
namespace Allevik.Scoms.Shared.Components.Skeleton
{
    public enum AnimationType
    {
        Pulse,
        Wave
    }
}
