/*
 * Who a leave type covers: Staff 1, Student 2, Both 3.
 */
namespace CYRODEX.Shared.Enum
{
    public enum LeaveApplicableTo
    {
        Staff = 1,
        Student = 2,
        Both = 3
    }
}
