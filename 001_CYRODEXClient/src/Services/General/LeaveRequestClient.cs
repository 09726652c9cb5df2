/*
 * Wraps the leave-request endpoints of the general API in async methods that build a relative URL,
 * send it through the injected HttpClient and turn the reply into DTOs or a Response. Most reads
 * go through the GetFromJsonOrAsync helper with a fallback value, inside a filter that turns an
 * HttpRequestException with a 404 or 204 status into an empty list or null; every other exception
 * reaches the caller. Writes post the DTO as JSON and deserialize the returned body whatever its
 * status code. The methods keep no state beyond the client, so they can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM.Leave;
using CYRODEX.Client.Helpers;

namespace CYRODEX.Client.Services.General
{
    public class LeaveRequestClient : ILeaveRequestClient
    {
        /// <summary>
        /// Holds the client passed in; its base address and headers come from whoever builds it,
        /// since none are set here.
        /// </summary>
        private readonly HttpClient httpClient;
        public LeaveRequestClient(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        /// <summary>
        /// Get all leave requests
        /// </summary>
        /// <returns></returns>
        public async Task<List<DtoForLeaveRequest>> GetLeaveRequestsAsync()
        {
            // The filter catches only HttpRequestException whose StatusCode is NotFound or
            // NoContent; any other status, or a missing StatusCode, is not caught and propagates
            // to the caller.
            try
            {
                // The second argument is a list-typed fallback handed to the helper, and the catch
                // below also returns a fresh empty list, so on a 404 or 204 the caller gets an
                // empty list it can iterate.
                return await httpClient.GetFromJsonOrAsync<List<DtoForLeaveRequest>>("/general/api/1/LeaveRequest/getleaverequests", new List<DtoForLeaveRequest>()).ConfigureAwait(false);
            }
            catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                                 ex.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                // Return empty list when endpoint not found or no content
                return new List<DtoForLeaveRequest>();
            }
        }

        /// <summary>
        /// Get specific leave request by Id
        /// </summary>
        /// <param name="requestId"></param>
        /// <returns></returns>
        public async Task<DtoForLeaveRequest> GetLeaveRequestAsync(Guid requestId)
        {
            try
            {
                // The Guid is written in its default 36-character hyphenated form; with null as
                // the fallback and null from the catch, callers of this single read must expect
                // null, unlike the list reads.
                return await httpClient.GetFromJsonOrAsync<DtoForLeaveRequest>($"general/api/1/LeaveRequest/getleaverequest?requestId={requestId}", null).ConfigureAwait(false);
            }
            catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                                 ex.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                // Return null when endpoint not found or no content
                return null;
            }
        }

        /// <summary>
        /// Submit leave request
        /// </summary>
        /// <param name="leaveRequest"></param>
        /// <returns></returns>
        public async Task<Response> SubmitLeaveRequestAsync(DtoForLeaveRequest leaveRequest)
        {
            // Posts the DTO serialized as JSON; no status check follows, so a non-success reply
            // still has its body read and deserialized below.
            var response = await httpClient.PostAsJsonAsync("/general/api/1/LeaveRequest/submitleaverequest", leaveRequest)
                                           .ConfigureAwait(false);

            var responseContext = await response.Content.ReadAsStringAsync();

            // Case-insensitive binding lets camelCase JSON names fill PascalCase properties; an
            // empty or non-JSON body makes Deserialize throw JsonException, and a literal null
            // body yields a null Response.
            return JsonSerializer.Deserialize<Response>(responseContext, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }


        /// <summary>
        /// Same post-and-deserialize flow as SubmitLeaveRequestAsync, sending the whole DTO to the
        /// statusupdate endpoint; a new JsonSerializerOptions is built on each call.
        /// </summary>
        public async Task<Response> RequestStatusUpdateAsync(DtoForLeaveRequest leaveRequest)
        {
            var response = await httpClient.PostAsJsonAsync("/general/api/1/LeaveRequest/statusupdate", leaveRequest).ConfigureAwait(false);
            var responseContext = await response.Content.ReadAsStringAsync();

            return JsonSerializer.Deserialize<Response>(responseContext, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }
        

        /// <summary>
        /// Get applicable leaves for requester
        /// </summary>
        /// <param name="requesterId"></param>
        /// <param name="requesterType"></param>
        /// <returns></returns>
        public async Task<List<DtoForApplicableLeaves>> GetApplicableLeavesAsync(int requesterId, RequesterType requesterType = RequesterType.Employee)
        {
            // Uses the standard GetFromJsonAsync with no catch, so any non-success status,
            // including the 404 that other reads turn into an empty list, throws
            // HttpRequestException to the caller. The requester id is sent under the name userId,
            // and the enum goes out by member name, e.g. the default gives requesterType=Employee.
            return await httpClient.GetFromJsonAsync<List<DtoForApplicableLeaves>>($"general/api/1/LeaveRequest/applicableleaves?userId={requesterId}&requesterType={requesterType}")
                                         .ConfigureAwait(false);
        }

        #region Leave Request Query Methods Implementation

        /// <summary>
        /// Get leave requests by requester (user or employee)
        /// </summary>
        /// <param name="requesterId"></param>
        /// <param name="requesterType"></param>
        /// <returns></returns>
        public async Task<List<DtoForLeaveRequest>> GetLeaveRequestsByRequesterAsync(int requesterId, RequesterType requesterType)
        {
            try
            {
                // Both values are interpolated as text; an enum becomes its member name, or its
                // number if the value is not a defined member.
                return await httpClient.GetFromJsonOrAsync<List<DtoForLeaveRequest>>($"general/api/1/LeaveRequest/getleaverequestsbyrequester?requesterId={requesterId}&requesterType={requesterType}", new List<DtoForLeaveRequest>()).ConfigureAwait(false);
            }
            catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                                 ex.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                // Same 404/204 fallback as GetLeaveRequestsAsync, so a requester with no matching
                // endpoint data shows as an empty list.
                return new List<DtoForLeaveRequest>();
            }
        }

        /// <summary>
        /// Get leave requests by approver
        /// </summary>
        /// <param name="approverId"></param>
        /// <returns></returns>
        public async Task<List<DtoForLeaveRequest>> GetLeaveRequestsByApproverAsync(int approverId)
        {
            try
            {
                // approverId is sent as its decimal text, e.g. 42 gives approverId=42.
                return await httpClient.GetFromJsonOrAsync<List<DtoForLeaveRequest>>($"general/api/1/LeaveRequest/getleaverequestsbyapprover?approverId={approverId}", new List<DtoForLeaveRequest>()).ConfigureAwait(false);
            }
            catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                                 ex.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                return new List<DtoForLeaveRequest>();
            }
        }

        /// <summary>
        /// Get leave requests by status
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public async Task<List<DtoForLeaveRequest>> GetLeaveRequestsByStatusAsync(LeaveStatus status)
        {
            try
            {
                // status is written by enum member name rather than numeric value, so the server
                // side must accept the name form.
                return await httpClient.GetFromJsonOrAsync<List<DtoForLeaveRequest>>($"general/api/1/LeaveRequest/getleaverequestsbystatus?status={status}", new List<DtoForLeaveRequest>()).ConfigureAwait(false);
            }
            catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                                 ex.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                return new List<DtoForLeaveRequest>();
            }
        }

        /// <summary>
        /// Get leave requests by date range
        /// </summary>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <returns></returns>
        public async Task<List<DtoForLeaveRequest>> GetLeaveRequestsByDateRangeAsync(string fromDate, string toDate)
        {
            try
            {
                // fromDate and toDate are copied into the query text unchanged, so the caller
                // chooses the date format the server parses.
                return await httpClient.GetFromJsonOrAsync<List<DtoForLeaveRequest>>($"general/api/1/LeaveRequest/getleaverequestsbydaterange?fromDate={fromDate}&toDate={toDate}", new List<DtoForLeaveRequest>()).ConfigureAwait(false);
            }
            catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                                 ex.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                return new List<DtoForLeaveRequest>();
            }
        }

        /// <summary>
        /// Get leave requests by date range and status
        /// </summary>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public async Task<List<DtoForLeaveRequest>> GetLeaveRequestsByDateRangeAndStatusAsync(string fromDate, string toDate, LeaveStatus status)
        {
            try
            {
                // Calls the same getleaverequestsbydaterange endpoint as the previous method,
                // adding status as a third query parameter.
                return await httpClient.GetFromJsonOrAsync<List<DtoForLeaveRequest>>($"general/api/1/LeaveRequest/getleaverequestsbydaterange?fromDate={fromDate}&toDate={toDate}&status={status}", new List<DtoForLeaveRequest>()).ConfigureAwait(false);
            }
            catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                                 ex.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                return new List<DtoForLeaveRequest>();
            }
        }

        /// <summary>
        /// Get leave requests by date range and requester
        /// </summary>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <param name="requesterId"></param>
        /// <param name="requesterType"></param>
        /// <returns></returns>
        public async Task<List<DtoForLeaveRequest>> GetLeaveRequestsByDateRangeAndRequesterAsync(string fromDate, string toDate, int requesterId, RequesterType requesterType)
        {
            try
            {
                // Adds requester id and type to the date-range filter; the enum again goes out by
                // member name.
                return await httpClient.GetFromJsonOrAsync<List<DtoForLeaveRequest>>($"general/api/1/LeaveRequest/getleaverequestsbydaterangeandrequester?fromDate={fromDate}&toDate={toDate}&requesterId={requesterId}&requesterType={requesterType}", new List<DtoForLeaveRequest>()).ConfigureAwait(false);
            }
            catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                                 ex.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                return new List<DtoForLeaveRequest>();
            }
        }

        /// <summary>
        /// Get leave requests by date range and approver
        /// </summary>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <param name="approverId"></param>
        /// <returns></returns>
        public async Task<List<DtoForLeaveRequest>> GetLeaveRequestsByDateRangeAndApproverAsync(string fromDate, string toDate, int approverId)
        {
            try
            {
                // Approver variant of the date-range query; each of the four date-range methods
                // returns an empty list on 404 or 204.
                return await httpClient.GetFromJsonOrAsync<List<DtoForLeaveRequest>>($"general/api/1/LeaveRequest/getleaverequestsbydaterangeandapprover?fromDate={fromDate}&toDate={toDate}&approverId={approverId}", new List<DtoForLeaveRequest>()).ConfigureAwait(false);
            }
            catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                                 ex.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                return new List<DtoForLeaveRequest>();
            }
        }
        #endregion

    }
}
