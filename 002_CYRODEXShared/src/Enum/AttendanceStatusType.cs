/*
 * Names three attendance outcomes numbered from 0, so an unset value reads as Present.
 */
namespace CYRODEX.Shared.Enum
{
    public enum AttendanceStatusType
    {
        Present,
        Absent,
        Leave
    }
}
