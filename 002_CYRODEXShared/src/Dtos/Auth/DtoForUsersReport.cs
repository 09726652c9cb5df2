/*
 * Integer counts for a users report: parents, staff, staff-and-parent users, students, all users,
 * newly onboarded users, and Android and iOS users.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class DtoForUsersReport
{
    public int NoOfParents { get; set; }
    public int NoOfStaffs { get; set; }
    public int NoOfStaffAndParents { get; set; }
    public int NoOfStudents { get; set; }
    public int NoOfUsers { get; set; }
    public int NewOnboardedUsers { get; set; }
    public int AndroidUsers { get; set; }
    public int IosUsers { get; set; }
}
