/*
 * Gradient shapes: Linear (0, the default) or Radial (1).
 */
namespace Allevik.Scoms.Shared.Enums
{
    public enum GradientType
    {
        Linear,
        Radial
    }
}
