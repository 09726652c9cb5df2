namespace CYRODEX.Shared.Enum
{
    public enum AttendanceStatus
    {
        Present,
        Absent
    }
}
