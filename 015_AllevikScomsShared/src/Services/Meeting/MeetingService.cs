/*
 * Exposes a set of meeting, participant and credential endpoints under communication/api/1/zoom as
 * typed async calls over one injected HttpClient, which every method shares. The paths are
 * relative, so they depend on the client's base address. The submit and end calls post a DTO as
 * JSON and read the reply body as DtoForResponse without checking the status code. Most get calls
 * throw on a non-success status, but the by-staff credential lookup returns null instead. Every
 * await uses ConfigureAwait(false), so continuations do not resume on the caller's context.
 */
using Blazored.LocalStorage;
using CYRODEX.Shared.Meeting;
using Allevik.Scoms.Shared.Interface.Meeting;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Allevik.Scoms.Shared.Services.Meeting
{
    public class MeetingService : IMeetingService
    {
        private HttpClient httpClient
        {
            get; set;
        }
        /// <summary>
        /// The client is stored as given, and its base address must already be set.
        /// </summary>
        public MeetingService(HttpClient httpClient) => this.httpClient = httpClient;
        public async Task<DtoForResponse> SubmitMeetingAsync(DtoForMeeting meeting)
        {
            // The body is read whatever the status is, so an error reply deserializes only if it
            // has the DtoForResponse JSON shape.
            var responseMessage = await httpClient.PostAsJsonAsync("communication/api/1/zoom/submitmeeting", meeting).ConfigureAwait(false);
            var response = await responseMessage.Content.ReadFromJsonAsync<DtoForResponse>().ConfigureAwait(false);
            return response;
        }
        public async Task<DtoForResponse> DeleteMeetingAsync(long meetingId, string refreshToken, int staffId, bool isSubscribedZoomAcc)
        {
            // Values are interpolated with default formatting, so staffId 7 and true give
            // "&staffId=7&isSubscribedZoomAcc=True".
            var response = await httpClient.DeleteFromJsonAsync<DtoForResponse>($"communication/api/1/zoom/deletemeeting?meetingId={meetingId}&refreshToken={refreshToken}&staffId={staffId}&isSubscribedZoomAcc={isSubscribedZoomAcc}").ConfigureAwait(false);
            return response;
        }
        /// <summary>
        /// GetFromJsonAsync throws on a non-success status, and returns null if the body is the
        /// JSON literal null.
        /// </summary>
        public async Task<IEnumerable<DtoForMeeting>> GetMeetingsAsync(int staffId) { return await httpClient.GetFromJsonAsync<IEnumerable<DtoForMeeting>>($"communication/api/1/zoom/getmeetings?staffId={staffId}").ConfigureAwait(false); }
        public async Task<DtoForMeeting> GetMeetingAsync(long meetingId) { return await httpClient.GetFromJsonAsync<DtoForMeeting>($"communication/api/1/zoom/getmeeting?meetingId={meetingId}").ConfigureAwait(false); }
        public async Task<DtoForResponse> SubmitMeetingParticipantAsync(DtoForMeetingParticipant meetingParticipant)
        {
            var responseMessage = await httpClient.PostAsJsonAsync("communication/api/1/zoom/submitmeetingparticipant", meetingParticipant).ConfigureAwait(false);
            var response = await responseMessage.Content.ReadFromJsonAsync<DtoForResponse>().ConfigureAwait(false);
            return response;
        }
        public async Task<IEnumerable<DtoForMeetingParticipant>> GetMeetingParticipantsAsync(long meetingId) { return await httpClient.GetFromJsonAsync<IEnumerable<DtoForMeetingParticipant>>($"communication/api/1/zoom/getmeetingparticipants?meetingId={meetingId}").ConfigureAwait(false); }
        public async Task<DtoForResponse> SubmitMeetingCredentialAsync(DtoForMeetingCredential meetingCredential)
        {
            var responseMessage = await httpClient.PostAsJsonAsync("communication/api/1/zoom/submitmeetingcredential", meetingCredential).ConfigureAwait(false);
            var response = await responseMessage.Content.ReadFromJsonAsync<DtoForResponse>().ConfigureAwait(false);
            return response;
        }
        public async Task<DtoForMeetingCredential> GetMeetingCredentialByStaffIdAsync(int staffId)
        {

            // GetAsync is used here so the status can be inspected before the body is
            // deserialized.
            var response = await httpClient.GetAsync($"communication/api/1/zoom/getmeetingcredentialbystaffid?staffId={staffId}").ConfigureAwait(false);
            // A 204 reply has an empty body, which would fail to deserialize. So 204 and any error
            // status, such as 404, both return null, and only another 2xx reply is read.
            if (response.IsSuccessStatusCode && response.StatusCode != System.Net.HttpStatusCode.NoContent)
            {
                var meetingCredential = await response.Content.ReadFromJsonAsync<DtoForMeetingCredential>().ConfigureAwait(false);
                return meetingCredential;
            }
            return null;
        }
        public async Task<IEnumerable<DtoForMeetingCredential>> GetMeetingCredentialsAsync() { return await httpClient.GetFromJsonAsync<IEnumerable<DtoForMeetingCredential>>("communication/api/1/zoom/getmeetingcredentials").ConfigureAwait(false); }
        public async Task<DtoForResponse> EndMeetingAsync(DtoForEndMeeting endMeeting)
        {
            // This follows the same post-then-read pattern as SubmitMeetingAsync.
            var responseMessage = await httpClient.PostAsJsonAsync("communication/api/1/Zoom/endmeeting", endMeeting).ConfigureAwait(false);
            var response = await responseMessage.Content.ReadFromJsonAsync<DtoForResponse>().ConfigureAwait(false);
            return response;
        }
    }
}
