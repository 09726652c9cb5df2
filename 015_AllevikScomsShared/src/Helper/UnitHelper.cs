namespace Allevik.Scoms.Shared.Helper;

/// <summary>
/// GPS devices report speed in knots; screens show km/h.
/// </summary>
public static class UnitHelper
{
    private const double KmHPerKnot = 1.852;

    public static double KnotToKmH(double knots) => knots * KmHPerKnot;

    public static double KmHToKnot(double kmH) => kmH / KmHPerKnot;
}
