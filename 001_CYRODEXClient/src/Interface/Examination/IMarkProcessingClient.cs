/*
 * Declares the async contract for mark entry and result processing. Marks for a subject are read
 * and submitted as one DtoForStudentMarkEntry. DtoForMarkProcessing is used to start a run, look
 * up its status, list runs, update status and process one student.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Examination;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.Examination;

public interface IMarkProcessingClient
{
    Task<Response> SubmitMarkAsync(DtoForStudentMarkEntry markEntry);
    /// <summary>
    /// Both flags default to false, and the six short ids are positional, so swapping classId and
    /// sectionId compiles without any error.
    /// </summary>
    Task<DtoForStudentMarkEntry> GetMarksAsync(short classId, short sectionId, short examTypeId, short subjectId, short yearId, short officeId, bool isOptional = false, bool fromEvaluation = false);
    Task<Response> MarkProcessingAsync(DtoForMarkProcessing markProcessing);
    Task<Response> DeleteSubjectMarksAsync(DtoForDeleteMark markProcessing);
    Task<Response> MoveStudentSubjectMarkAsync(DtoForMoveSubjectMark moveSubjectMark);
    Task<List<MarkSheetProcessNotificationsDto>> GetMarkSheetProcessNotifications(short yearId, short officeId);
    /// <summary>
    /// Fetches a single processing record by its Guid request id.
    /// </summary>
    Task<DtoForMarkProcessing> GetMarkProcessingStatusAsync(Guid requestId);
    Task<IEnumerable<DtoForMarkProcessing>> MarkProcessingRequestsAsync(short yearId, short officeId, short examTypeId);
    Task<Response> MarkProcessingStatusUpdateAsync(DtoForMarkProcessing markProcessing);
    Task<Response> MarkProcessIndividualStudentAsync(DtoForMarkProcessing markProcessing);
}
