/*
 * Reads and submits leave types and leave categories through the general API using the injected
 * HttpClient. The two list reads fall back to an empty list on a 404 or 204 HttpRequestException,
 * the single read falls back to null, and any other failure propagates. The submit posts the DTO
 * as JSON and deserializes the reply body into a Response regardless of status.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.HRM.Leave;
using CYRODEX.Client.Helpers;

namespace CYRODEX.Client.Services.General
{
    public class LeaveTypeClient : ILeaveTypeClient
    {
        private readonly HttpClient httpClient;
        public LeaveTypeClient(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        /// <summary>
        /// Submit leave type
        /// </summary>
        /// <param name="leaveType"></param>
        /// <returns></returns>
        public async Task<Response> SubmitLeaveTypeAsync(DtoForLeaveType leaveType)
        {
            // The reply body is read whatever the status code; an empty or non-JSON body makes the
            // Deserialize call below throw JsonException.
            var response = await httpClient.PostAsJsonAsync("general/api/1.0/leavetype/sbmitleavetype", leaveType)
                                           .ConfigureAwait(false);
            var responseContext = await response.Content.ReadAsStringAsync();

            // Case-insensitive binding lets camelCase JSON names fill the PascalCase properties of
            // Response.
            return JsonSerializer.Deserialize<Response>(responseContext, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }

        /// <summary>
        /// Get all leave types
        /// </summary>
        /// <returns></returns>
        public async Task<List<DtoForLeaveType>> GetLeaveTypesAsync()
        {
            try
            {
                // An empty list is given as the helper fallback, and the catch returns a new empty
                // list on 404 or 204, so callers iterate without a null check on those paths.
                return await httpClient.GetFromJsonOrAsync<List<DtoForLeaveType>>("/general/api/1/LeaveType/leavetypes", new List<DtoForLeaveType>()).ConfigureAwait(false);
            }
            catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                                 ex.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                // Return empty list when endpoint not found or no content
                return new List<DtoForLeaveType>();
            }
        }

        /// <summary>
        /// Get leave type by Id
        /// </summary>
        /// <param name="leaveTypeId"></param>
        /// <returns></returns>
        public async Task<DtoForLeaveType> GetLeaveTypeAsync(int leaveTypeId)
        {
            try
            {
                // leaveTypeId is sent as its decimal text; with null as the fallback and null from
                // the catch, callers must test the result before use.
                return await httpClient.GetFromJsonOrAsync<DtoForLeaveType>($"general/api/1/LeaveType/leavetype?leaveTypeId={leaveTypeId}", null).ConfigureAwait(false);
            }
            catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                                 ex.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                // Return null when endpoint not found or no content
                return null;
            }
        }

        /// <summary>
        /// Get leave Categories
        /// </summary>
        /// <returns></returns>
        public async Task<List<DtoForLeaveCategory>> GateLeaveCategoryAsync()
        {
            try
            {
                // Categories use the same empty-list fallback as GetLeaveTypesAsync, so a 404 or
                // 204 shows as no categories rather than an error.
                return await httpClient.GetFromJsonOrAsync<List<DtoForLeaveCategory>>("general/api/1/LeaveType/leavecategory", new List<DtoForLeaveCategory>()).ConfigureAwait(false);
            }
            catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                                 ex.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                return new List<DtoForLeaveCategory>();
            }
        }
    }
}
