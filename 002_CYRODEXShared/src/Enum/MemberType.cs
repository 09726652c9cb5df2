/*
 * Member kinds: Staff 1, Student 2, Employee 3; zero unnamed.
 */
namespace CYRODEX.Shared.Enum
{
    public enum MemberType
    {
        Staff = 1,
        Student = 2,
        Employee = 3
    }
}
