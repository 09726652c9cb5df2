/*
 * Measure categories 1 to 7, from Unit to Box.
 */
namespace CYRODEX.Shared.Enum
{
    public enum MeasurementUnit
    {
        Unit = 1,
        Weight = 2,
        WorkingTime = 3,
        LengthDistance = 4,
        SurfaceArea = 5,
        Volume = 6,
        Box = 7
    }
}
