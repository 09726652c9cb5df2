/*
 * Declares asynchronous sending of feedback and reading of the feedback sent to a given
 * IssueReportTo target.
 */
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Feedback;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CYRODEX.Client.Interface.Notification
{
    public interface IFeedbackClient
    {
        /// <summary>
        /// Returns a bare Task with no result value.
        /// </summary>
        Task SendFeedbackAsync(DtoForFeedback feedback);
        Task<List<DtoForFeedback>> GetFeedbacksAsync(IssueReportTo submitTo);
    }
}
