/*
 * Declares async calls to publish results and issue grade sheets; each sends one request DTO and
 * gets a Response back.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.Examination;

public interface IPublishedClient
{
    Task<Response> PublishResultAsync(DtoForResultPublish resultPublish);
    Task<Response> GradeSheetIssueAsync(DtoForGradeSheetIssue gradeSheetIssue);
}
