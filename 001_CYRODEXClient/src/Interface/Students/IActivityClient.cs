/*
 * Declares asynchronous reads of a student's activities, of one activity by id, and submission of
 * an activity, which returns a Response.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CYRODEX.Client.Interface.Students
{
    public interface IActivityClient
    {
        Task<List<DtoForActivities>> ActivitiesAsync(int studentId);
        Task<DtoForActivities> ActivityAsync( int activityId );
        Task<Response> SubmitActivityAsync( DtoForActivities activity );
        }
}
