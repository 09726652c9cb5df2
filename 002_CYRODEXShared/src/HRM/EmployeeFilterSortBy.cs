/*
 * Employee list sort columns; Code is 0 and so the default, with EnrollNo to Address at 1 to 10.
 */
namespace CYRODEX.Shared.HRM
{
    public enum EmployeeFilterSortBy
    {
        Code = 0,
        EnrollNo = 1,
        FirstName = 2,
        LastName = 3,
        Designation = 4,
        Position = 5,
        JoinDate = 6,
        PanNo = 7,
        Gender = 8,
        MobileNo = 9,
        Address = 10,
    }
}
