namespace CYRODEX.Shared.Meeting;

public class DtoForMeeting
{
    public int ClassId { get; set; }
    public System.DateTime StartTime { get; set; }
    public string RefreshToken { get; set; }
    public int StaffId { get; set; }
    public DateTime UpdatedAt { get; set; }
    public bool IsSubscribedZoomAcc { get; set; }
    public CYRODEX.Shared.Meeting.MeetingType Type { get; set; }
    public int Duration { get; set; }
    public string Topic { get; set; }
    public int SectionId { get; set; }
    public int SubjectId { get; set; }
    public bool IsEnded { get; set; }
}
