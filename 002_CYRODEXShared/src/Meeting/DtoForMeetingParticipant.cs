namespace CYRODEX.Shared.Meeting;

public class DtoForMeetingParticipant
{
    public int MeetingId { get; set; }
    public int ParticipantId { get; set; }
    public string User { get; set; }
    public DateTime JoinedAt { get; set; }
}
