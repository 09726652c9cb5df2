/*
 * Filter choices with implicit values 0 to 6; All is the default zero.
 */
namespace CYRODEX.Shared.Enum;

public enum EntranceFormFilterBy
{
    All,
    Admitted,
    Pending,
    None,
    New,
    Approved,
    Student
}
