/*
 * BaseUnit is 0, so an unset unit type reads as base.
 */
namespace CYRODEX.Shared.Enum
{
    public enum MeasurementUnitType
    {
        BaseUnit = 0,
        DerivedUnit = 1
    }
}
