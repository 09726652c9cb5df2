/*
 * Wraps a remote CRM web API in typed async methods, all sharing one injected HttpClient and paths
 * under "crm/api/1/crm/". Reads send a GET with identifiers in the query string and deserialize
 * the JSON reply into DTOs. Writes POST the DTO as a JSON body and parse the reply body as a
 * Response. Status changes POST an empty body and carry their arguments in the query string. The
 * methods keep no state besides the HttpClient and can be called in any order.
 */
using CYRODEX.Shared.Crm;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using Allevik.Scoms.Shared.Interface.CRM;
using System.Net.Http.Json;

namespace Allevik.Scoms.Shared.Services.CRM;

public class CrmClient : ICrmClient
{
    /// <summary>
    /// Every request path is relative (no leading slash), so it resolves against this client's
    /// BaseAddress; if that base path lacks a trailing slash, standard URI rules replace its last
    /// segment.
    /// </summary>
    private readonly HttpClient httpClient;

    /// <summary>
    /// The client is stored as given, without a null check, so its base address, headers and
    /// lifetime are set up by whoever constructs this class.
    /// </summary>
    public CrmClient(HttpClient httpClient) => this.httpClient = httpClient;


    #region Profile

    /// <summary>
    /// GetFromJsonAsync throws HttpRequestException on a non-success status; a JSON body of null
    /// yields null rather than an empty sequence.
    /// </summary>
    public async Task<IEnumerable<DtoForCrmProfile>> GetProfilesAsync() =>
        await httpClient.GetFromJsonAsync<IEnumerable<DtoForCrmProfile>>("crm/api/1/crm/getprofiles").ConfigureAwait(false);

    /// <summary>
    /// A Guid interpolates in its default hyphenated 36-character form, which needs no URL
    /// escaping.
    /// </summary>
    public async Task<DtoForCrmProfile> GetProfileAsync(Guid profileId) =>
        await httpClient.GetFromJsonAsync<DtoForCrmProfile>($"crm/api/1/crm/getprofile?profileId={profileId}").ConfigureAwait(false);

    public async Task<Response> SubmitProfileAsync(DtoForCrmProfile crmProfile)
    {
        // PostAsJsonAsync serializes with the web defaults (camelCase names) and, unlike the GET
        // helpers, does not throw on an error status code.
        var httpResponse = await httpClient.PostAsJsonAsync($"crm/api/1/crm/submitprofile", crmProfile).ConfigureAwait(false);
        // The body is read as a Response whatever the status code, so a server error surfaces only
        // through its body; an empty or non-JSON body makes this throw JsonException instead.
        return await httpResponse.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
    }

    #endregion

    #region Contact profile

    /// <summary>
    /// Lists the contact profiles under one profile, keyed by the parent profileId.
    /// </summary>
    public async Task<IEnumerable<DtoForCrmContactProfile>> GetContactProfilesAsync(Guid profileId) => await httpClient.GetFromJsonAsync<IEnumerable<DtoForCrmContactProfile>>($"crm/api/1/crm/getcontactprofiles?profileId={profileId}").ConfigureAwait(false);

    public async Task<DtoForCrmContactProfile> GetContactProfileAsync(Guid contactProfileId) => await httpClient.GetFromJsonAsync<DtoForCrmContactProfile>($"crm/api/1/crm/getcontactprofile?contactProfileId={contactProfileId}").ConfigureAwait(false);

    public async Task<Response> SubmitContactProfileAsync(DtoForCrmContactProfile contactProfile)
    {
        var httpResponse = await httpClient.PostAsJsonAsync("crm/api/1/crm/submitcontactprofile", contactProfile).ConfigureAwait(false);
        return await httpResponse.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
    }

    #endregion

    #region Note

    public async Task<IEnumerable<DtoForCrmNote>> GetNotesAsync(Guid contactId) => await httpClient.GetFromJsonAsync<IEnumerable<DtoForCrmNote>>($"crm/api/1/crm/getnotes?contactId={contactId}").ConfigureAwait(false);

    /// <summary>
    /// The enum interpolates via ToString, so the member name is sent (e.g. a value named Call
    /// becomes noteType=Call), and a value with no defined member is sent as its number.
    /// </summary>
    public async Task<IEnumerable<DtoForCrmNote>> GetNotesAsync(Guid contactId, NoteType noteType) => await httpClient.GetFromJsonAsync<IEnumerable<DtoForCrmNote>>($"crm/api/1/crm/getnotesbytype?contactId={contactId}&noteType={noteType}").ConfigureAwait(false);

    public async Task<DtoForCrmNote> GetNoteAsync(Guid noteId) => await httpClient.GetFromJsonAsync<DtoForCrmNote>($"crm/api/1/crm/getnote?noteId={noteId}").ConfigureAwait(false);

    /// <summary>
    /// Same post-then-read pattern as SubmitProfileAsync, so an error status also returns whatever
    /// Response the body holds.
    /// </summary>
    public async Task<Response> SubmitNoteAsync(DtoForCrmNote note)
    {
        var httpResponse = await httpClient.PostAsJsonAsync("crm/api/1/crm/submitnote", note).ConfigureAwait(false);
        return await httpResponse.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
    }

    #endregion

    #region  Task

    public async Task<IEnumerable<DtoForCrmTask>> GetTasksAsync(Guid contactId) => await httpClient.GetFromJsonAsync<IEnumerable<DtoForCrmTask>>($"crm/api/1/crm/gettasks?contactId={contactId}").ConfigureAwait(false);

    public async Task<DtoForCrmTask> GetTaskAsync(Guid taskId) => await httpClient.GetFromJsonAsync<DtoForCrmTask>($"crm/api/1/crm/gettask?taskId={taskId}").ConfigureAwait(false);

    public async Task<Response> SubmitTaskAsync(DtoForCrmTask task)
    {
        var httpResponse = await httpClient.PostAsJsonAsync("crm/api/1/crm/submittask", task).ConfigureAwait(false);
        return await httpResponse.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
    }

    /// <summary>
    /// The task id and new status travel in the query string, with the status sent as its enum
    /// name.
    /// </summary>
    public async Task<Response> UpdateTaskStatusAsync(Guid taskId, Status status)
    {
        // new { } serializes to {}, so the POST still carries a JSON body while all real arguments
        // sit in the query.
        var httpResponse = await httpClient.PostAsJsonAsync($"crm/api/1/crm/updatetaskstatus?taskId={taskId}&status={status}", new { }).ConfigureAwait(false);
        return await httpResponse.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
    }

    #endregion

    #region  Subtask

    public async Task<IEnumerable<DtoForCrmSubTask>> GetSubTasksAsync(Guid taskId) => await httpClient.GetFromJsonAsync<IEnumerable<DtoForCrmSubTask>>($"crm/api/1/crm/getsubtasks?taskId={taskId}").ConfigureAwait(false);

    public async Task<DtoForCrmSubTask> GetSubTaskAsync(Guid subTaskId) => await httpClient.GetFromJsonAsync<DtoForCrmSubTask>($"crm/api/1/crm/getsubtask?subTaskId={subTaskId}").ConfigureAwait(false);

    public async Task<Response> SubmitSubTaskAsync(DtoForCrmSubTask subTask)
    {
        var httpResponse = await httpClient.PostAsJsonAsync("crm/api/1/crm/submitsubtask", subTask).ConfigureAwait(false);
        return await httpResponse.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
    }

    /// <summary>
    /// Mirrors UpdateTaskStatusAsync for subtasks, with the same empty body and query-string
    /// arguments.
    /// </summary>
    public async Task<Response> UpdateSubTaskStatusAsync(Guid subTaskId, Status status)
    {
        var httpResponse = await httpClient.PostAsJsonAsync($"crm/api/1/crm/updatesubtaskstatus?subTaskId={subTaskId}&status={status}", new { }).ConfigureAwait(false);
        return await httpResponse.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
    }

    #endregion

    #region Profilehold

    /// <summary>
    /// Returns the hold history of a single profile; no hold state is kept here between calls.
    /// </summary>
    public async Task<IEnumerable<DtoForProfileHold>> GetProfileHoldHistoryAsync(Guid profileId) => await httpClient.GetFromJsonAsync<IEnumerable<DtoForProfileHold>>($"crm/api/1/crm/getprofileholdhistory?profileId={profileId}").ConfigureAwait(false);

    /// <summary>
    /// Same post-then-read pattern as the other submit methods, so the status code is not checked.
    /// </summary>
    public async Task<Response> SubmitProfileHoldAsync(DtoForProfileHold profileHold)
    {
        var httpResponse = await httpClient.PostAsJsonAsync($"crm/api/1/crm/submitprofilehold", profileHold).ConfigureAwait(false);
        return await httpResponse.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
    }

    #endregion

    #region Contacthold

    /// <summary>
    /// Contact holds use a contactId key, separate from the profile holds above.
    /// </summary>
    public async Task<IEnumerable<DtoForContactHold>> GetContactHoldHistoryAsync(Guid contactId) => await httpClient.GetFromJsonAsync<IEnumerable<DtoForContactHold>>($"crm/api/1/crm/getcontactholdhistory?contactId={contactId}").ConfigureAwait(false);

    public async Task<Response> SubmitContactHoldAsync(DtoForContactHold contactHold)
    {
        var httpResponse = await httpClient.PostAsJsonAsync("crm/api/1/crm/submitcontacthold", contactHold).ConfigureAwait(false);
        return await httpResponse.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
    }

    #endregion

    #region FollowUp

    /// <summary>
    /// Although it only reads, this sends the filter as a POST body, so the status code is not
    /// checked and an error body must parse as a follow-up list or the call throws.
    /// </summary>
    public async Task<IEnumerable<DtoForFollowUp>> GetUpcomingFollowUpsAsync(FollowUpFilter followUpFilter)
    {
        var httpResponse = await httpClient.PostAsJsonAsync("crm/api/1/crm/getupcomingfollowups", followUpFilter).ConfigureAwait(false);
        var result = await httpResponse.Content.ReadFromJsonAsync<IEnumerable<DtoForFollowUp>>().ConfigureAwait(false);
        // A JSON null body is returned as null, not as an empty sequence.
        return result;
    }

    public async Task<IEnumerable<DtoForFollowUp>> GetFollowUpsAsync(Guid contactId) => await httpClient.GetFromJsonAsync<IEnumerable<DtoForFollowUp>>($"crm/api/1/crm/getfollowups?contactId={contactId}").ConfigureAwait(false);

    public async Task<DtoForFollowUp> GetFollowUpAsync(Guid followUpId) => await httpClient.GetFromJsonAsync<DtoForFollowUp>($"crm/api/1/crm/getfollowup?followUpId={followUpId}").ConfigureAwait(false);

    public async Task<Response> SubmitFollowUpAsync(DtoForFollowUp followUp)
    {
        var httpResponse = await httpClient.PostAsJsonAsync($"crm/api/1/crm/submitfollowup", followUp).ConfigureAwait(false);
        return await httpResponse.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
    }

    #endregion

    #region DealStage

    /// <summary>
    /// Fetches every deal stage with no filter parameters.
    /// </summary>
    public async Task<IEnumerable<DtoForDealStage>> GetDealStagesAsync() => await httpClient.GetFromJsonAsync<IEnumerable<DtoForDealStage>>("crm/api/1/crm/getdealstages").ConfigureAwait(false);

    public async Task<DtoForDealStage> GetDealStageAsync(Guid stageId) => await httpClient.GetFromJsonAsync<DtoForDealStage>($"crm/api/1/crm/getdealstage?stageId={stageId}").ConfigureAwait(false);

    public async Task<Response> SubmitDealStageAsync(DtoForDealStage stage)
    {
        var httpResponse = await httpClient.PostAsJsonAsync("crm/api/1/crm/submitdealstage", stage).ConfigureAwait(false);
        return await httpResponse.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
    }

    #endregion

    #region Deals

    /// <summary>
    /// When dealsType is omitted it is the enum's zero value, which is still sent: its member name
    /// if zero is defined, otherwise "0".
    /// </summary>
    public async Task<IEnumerable<DtoForDeals>> GetDealsAsync(Guid profileId, Guid stageId, DealsType dealsType = default) =>
        await httpClient.GetFromJsonAsync<IEnumerable<DtoForDeals>>(
            $"crm/api/1/crm/getdeals?profileId={profileId}&stageId={stageId}&dealsType={dealsType}").ConfigureAwait(false);

    public async Task<DtoForDeals> GetDealAsync(Guid dealId) => await httpClient.GetFromJsonAsync<DtoForDeals>($"crm/api/1/crm/getdeal?dealId={dealId}").ConfigureAwait(false);

    /// <summary>
    /// Same post-then-read pattern as the other submit methods, so a failed save shows only in the
    /// returned Response.
    /// </summary>
    public async Task<Response> SubmitDealAsync(DtoForDeals deal)
    {
        var httpResponse = await httpClient.PostAsJsonAsync("crm/api/1/crm/submitdeal", deal).ConfigureAwait(false);
        return await httpResponse.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
    }

    #endregion
}
