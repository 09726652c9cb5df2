/*
 * Staff groups numbered from 1: NonTeaching is 1, Teaching is 2; 0 is unnamed.
 */
namespace Allevik.Scoms.Shared.Enums
{
    public enum EmployeeGroupType
    {
        NonTeaching = 1,
        Teaching
    }
}
