/*
 * Describes one scheduled online class meeting: class, section and subject, start time, duration,
 * topic, invite link and started or ended flags, plus the host's names and a refresh token.
 */
namespace CYRODEX.Shared.Meeting;

public class DtoForMeeting
{
    public long MeetingId { get; set; }
    /// <summary>
    /// ClassId, SectionId and SubjectId are short here, though they are int in most other DTOs.
    /// </summary>
    public short ClassId { get; set; }
    public System.DateTime StartTime { get; set; }
    public string RefreshToken { get; set; }
    public int StaffId { get; set; }
    public DateTime UpdatedAt { get; set; }
    public bool IsSubscribedZoomAcc { get; set; }
    public CYRODEX.Shared.Meeting.MeetingType Type { get; set; }
    /// <summary>
    /// Duration is a plain int, and its unit is not stated here.
    /// </summary>
    public int Duration { get; set; }
    public string Topic { get; set; }
    public short SectionId { get; set; }
    public short SubjectId { get; set; }
    public bool IsStarted { get; set; }
    public bool IsEnded { get; set; }
    public string InviteLink { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string ClassName { get; set; }
    public string SectionName { get; set; }
    public string SubjectName { get; set; }
}
