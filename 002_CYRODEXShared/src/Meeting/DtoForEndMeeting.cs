namespace CYRODEX.Shared.Meeting;

public class DtoForEndMeeting
{
    public int MeetingId { get; set; }
    public int StaffId { get; set; }
}
