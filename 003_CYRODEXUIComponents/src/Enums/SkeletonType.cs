/*
 * Two skeleton shapes, Circle and Rectangle; Circle is the zero default.
 */
namespace CYRODEX.UI.Components.Enums
{
    public enum SkeletonType
    {
        Circle,
        Rectangle
    }
}
