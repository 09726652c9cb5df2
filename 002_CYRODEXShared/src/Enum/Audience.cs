/*
 * Names message audiences numbered 0 to 10 in declared order, so Student is the default and
 * inserting a member renumbers every member after it.
 */
namespace CYRODEX.Shared.Enum;

public enum Audience
{
    Student,
    Parent,
    Teacher,
    Staff,
    Mother,
    Father,
    All,
    Employee,
    Orgn,
    Parents,
    School
}
