/*
 * Office kinds: School is 1 and College is 2; 0 names none.
 */
namespace Allevik.Scoms.Shared.Enums
{
    public enum OfficeType
    {
        School = 1,
        College
    }
}
