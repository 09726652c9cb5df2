/*
 * User kinds; All is 0 though it is listed partway down, and no member holds 7.
 */
namespace CYRODEX.Shared.Enum
{
    public enum UserType
    {
        Student = 1,
        Employee = 2,
        Parent = 3,
        EmployeeAndParent = 4,
        Member = 5,
        ContactPerson = 6,
        All = 0,
        EmployeeApprover = 8,
        Staff = 9,
        Teacher = 10
    }
}
