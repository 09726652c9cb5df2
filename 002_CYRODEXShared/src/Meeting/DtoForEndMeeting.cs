/*
 * Names the meeting to end by its long id, along with the staff member ending it.
 */
namespace CYRODEX.Shared.Meeting;

public class DtoForEndMeeting
{
    public long MeetingId { get; set; }
    public int StaffId { get; set; }
}
