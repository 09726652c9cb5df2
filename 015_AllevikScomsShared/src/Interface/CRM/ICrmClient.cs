/*
 * Contract for CRM data, grouped into regions. Profiles own contact profiles, and contacts carry
 * notes, tasks with sub-tasks, hold histories and follow-ups. Deal stages and deals form separate
 * regions. Most regions pair nullable reads, usually keyed by a Guid, with a Submit method that
 * returns a Response.
 */
using CYRODEX.Shared.Crm;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;

namespace Allevik.Scoms.Shared.Interface.CRM;

public interface ICrmClient
{
    #region CRM Profiles
    Task<IEnumerable<DtoForCrmProfile>?> GetProfilesAsync();
    Task<DtoForCrmProfile?> GetProfileAsync(Guid profileId);
    Task<Response> SubmitProfileAsync(DtoForCrmProfile crmProfile);
    #endregion

    #region Contact Profiles
    /// <summary>
    /// Contact profiles are listed under their parent profile's Guid, which links this region to
    /// the profiles above.
    /// </summary>
    Task<IEnumerable<DtoForCrmContactProfile>?> GetContactProfilesAsync(Guid profileId);
    Task<DtoForCrmContactProfile?> GetContactProfileAsync(Guid contactProfileId);
    Task<Response> SubmitContactProfileAsync(DtoForCrmContactProfile contactProfile);
    #endregion

    #region Notes
    Task<IEnumerable<DtoForCrmNote>?> GetNotesAsync(Guid contactId);
    /// <summary>
    /// Overload that narrows a contact's notes to one NoteType.
    /// </summary>
    Task<IEnumerable<DtoForCrmNote>?> GetNotesAsync(Guid contactId, NoteType noteType);
    Task<DtoForCrmNote?> GetNoteAsync(Guid noteId);
    Task<Response> SubmitNoteAsync(DtoForCrmNote note);
    #endregion

    #region Tasks
    Task<IEnumerable<DtoForCrmTask>?> GetTasksAsync(Guid contactId);
    Task<DtoForCrmTask?> GetTaskAsync(Guid taskId);
    Task<Response> SubmitTaskAsync(DtoForCrmTask task);
    /// <summary>
    /// Takes only the task Guid and the new Status, so changing a status does not require a full
    /// DtoForCrmTask.
    /// </summary>
    Task<Response> UpdateTaskStatusAsync(Guid taskId, Status status);
    #endregion

    #region Sub Tasks
    /// <summary>
    /// Sub-tasks are listed under the Guid of their parent task.
    /// </summary>
    Task<IEnumerable<DtoForCrmSubTask>?> GetSubTasksAsync(Guid taskId);
    Task<DtoForCrmSubTask?> GetSubTaskAsync(Guid subTaskId);
    Task<Response> SubmitSubTaskAsync(DtoForCrmSubTask subTask);
    Task<Response> UpdateSubTaskStatusAsync(Guid subTaskId, Status status);
    #endregion

    #region Profile Hold
    /// <summary>
    /// Holds are read only as a history list for a profile; this region offers no single-record
    /// read.
    /// </summary>
    Task<IEnumerable<DtoForProfileHold>?> GetProfileHoldHistoryAsync(Guid profileId);
    Task<Response> SubmitProfileHoldAsync(DtoForProfileHold profileHold);
    #endregion

    #region Contact Hold
    Task<IEnumerable<DtoForContactHold>?> GetContactHoldHistoryAsync(Guid contactId);
    Task<Response> SubmitContactHoldAsync(DtoForContactHold contactHold);
    #endregion

    #region Follow Up
    /// <summary>
    /// Follow-ups can be read across contacts through a FollowUpFilter, or for one contact by its
    /// Guid.
    /// </summary>
    Task<IEnumerable<DtoForFollowUp>?> GetUpcomingFollowUpsAsync(FollowUpFilter followUpFilter);
    Task<IEnumerable<DtoForFollowUp>?> GetFollowUpsAsync(Guid contactId);
    Task<DtoForFollowUp?> GetFollowUpAsync(Guid followUpId);
    Task<Response> SubmitFollowUpAsync(DtoForFollowUp followUp);
    #endregion

    #region Deal Stage
    Task<IEnumerable<DtoForDealStage>?> GetDealStagesAsync();
    Task<DtoForDealStage?> GetDealStageAsync(Guid stageId);
    Task<Response> SubmitDealStageAsync(DtoForDealStage stage);
    #endregion

    #region Deals
    /// <summary>
    /// dealsType defaults to DealsType.Current, so a call with only profile and stage Guids asks
    /// for current deals.
    /// </summary>
    Task<IEnumerable<DtoForDeals>?> GetDealsAsync(Guid profileId, Guid stageId, DealsType dealsType = DealsType.Current);
    Task<DtoForDeals?> GetDealAsync(Guid dealId);
    Task<Response> SubmitDealAsync(DtoForDeals deal);
    #endregion
}
