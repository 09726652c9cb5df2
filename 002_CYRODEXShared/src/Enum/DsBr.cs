/*
 * Three members numbered 1 to 3: DayScholar, DayBoarder and Boarder.
 */
namespace CYRODEX.Shared.Enum
{
    public enum DsBr
    {
        DayScholar = 1,
        DayBoarder = 2,
        Boarder = 3
    }
}
