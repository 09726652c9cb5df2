/*
 * Pairs a staff member with a meeting invite link.
 */
namespace CYRODEX.Shared.Meeting;

public class DtoForMeetingCredential
{
    public int StaffId { get; set; }
    public string InviteLink { get; set; }
}
