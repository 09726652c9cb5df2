/*
 * Fee head kinds with explicit values 0 to 4, Regular being 0.
 */
namespace Allevik.Scoms.Shared.Enums
{
    public enum FeeHeadType
    {
        Regular = 0,
        Others = 1,
        Bus = 2,
        Hostel = 3,
        Fine = 4
    }
}
