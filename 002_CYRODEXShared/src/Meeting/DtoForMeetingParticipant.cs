/*
 * Records that one participant of the given user type joined a meeting at JoinedAt, with the name
 * to show.
 */
namespace CYRODEX.Shared.Meeting;

public class DtoForMeetingParticipant
{
    public long MeetingId { get; set; }
    public int ParticipantId { get; set; }
    public CYRODEX.Shared.Enum.UserType User { get; set; }
    public DateTime JoinedAt { get; set; }
    public string ParticipantName { get; set; }
}
