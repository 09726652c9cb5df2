/*
 * Declares async calls for assignments. Create and update send a multipart body built by the
 * caller, and reads filter by class, section, subject, id or user.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Net.Http;

namespace CYRODEX.Client.Interface.General;

public interface IAssignmentClient
{
    /// <summary>
    /// Taking MultipartFormDataContent leaves the caller to assemble the form fields and any file
    /// parts before calling.
    /// </summary>
    Task<Response> SubmitAssignmentAsync(MultipartFormDataContent content);
    Task<Response> UpdateAssignmentAsync(MultipartFormDataContent content);
    /// <summary>
    /// fromDate and toDate are passed as strings whose format this interface leaves open.
    /// </summary>
    Task<List<DtoForAssignment>> GetAssignmentByClassAsync(short classId, string fromDate, string toDate);
    Task<List<DtoForAssignment>> GetAssignmentBySectionAsync(short classId, short sectionId,string fromDate, string toDate);
    Task<List<DtoForAssignment>> GetAssignmentBySubjectAsync(short subjectId,short classId);
    Task<DtoForAssignment> GetAssignmentAsync(int assignmentID);
    Task<List<DtoForAssignment>> GetAssignmentByUserAsync(string userId);

}
