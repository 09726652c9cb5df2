/*
 * Kinds of schedule client, numbered from Class at 1 to ExternalPerson at 5.
 */
namespace CYRODEX.Shared.Schedule
{
    public enum ScheduleClientType
    {
        Class=1,
        Student,
        Staff,
        Parent,
        ExternalPerson
    }
}
