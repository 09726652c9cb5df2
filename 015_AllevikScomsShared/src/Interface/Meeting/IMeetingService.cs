/*
 * Contract for meetings, their participants and per-staff meeting credentials. Write calls return
 * a nullable DtoForResponse. Meetings are keyed by long ids and staff by int ids.
 */
using CYRODEX.Shared.Meeting;

namespace Allevik.Scoms.Shared.Interface.Meeting;

public interface IMeetingService
{
    Task<DtoForResponse?> SubmitMeetingAsync(DtoForMeeting meeting);
    /// <summary>
    /// Deleting needs more than the meeting id: it also takes a refresh token, the staff id and
    /// whether that staff member has a subscribed Zoom account.
    /// </summary>
    Task<DtoForResponse?> DeleteMeetingAsync(long meetingId, string refreshToken, int staffId, bool isSubscribedZoomAcc);
    Task<IEnumerable<DtoForMeeting>?> GetMeetingsAsync(int staffId);
    Task<DtoForMeeting?> GetMeetingAsync(long meetingId);
    Task<DtoForResponse?> SubmitMeetingParticipantAsync(DtoForMeetingParticipant meetingParticipant);
    Task<IEnumerable<DtoForMeetingParticipant>?> GetMeetingParticipantsAsync(long meetingId);
    Task<DtoForResponse?> SubmitMeetingCredentialAsync(DtoForMeetingCredential meetingCredential);
    Task<DtoForMeetingCredential?> GetMeetingCredentialByStaffIdAsync(int staffId);
    Task<IEnumerable<DtoForMeetingCredential>?> GetMeetingCredentialsAsync();
    Task<DtoForResponse?> EndMeetingAsync(DtoForEndMeeting endMeeting);
}
