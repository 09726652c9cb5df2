/*
 * Shifts First to Third as 1 to 3, plus Day as 4.
 */
namespace CYRODEX.Shared.Enum
{
    public enum ShiftType
    {
        First = 1,
        Second = 2,
        Third = 3,
        Day = 4
    }
}
