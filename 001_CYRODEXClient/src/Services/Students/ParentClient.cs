using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Blazored.LocalStorage;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using CYRODEX.Client.Helpers;

namespace CYRODEX.Client.Services.Students
{
    /// <summary>
    /// Provides methods for interacting with parent-related endpoints in the Scoms API, including retrieving, updating,
    /// and managing parent and student information.
    /// </summary>
    /// <remarks>The ParentClient class encapsulates HTTP communication with the Scoms API for operations
    /// involving parents and their associated students. All methods are asynchronous and may throw an
    /// HttpRequestException if a network or server error occurs. This class does not manage tokens within
    /// its methods.</remarks>
    public class ParentClient(HttpClient httpClient, ILocalStorageService? localStorageService = null) : IParentClient
    {
        /// <summary>
        /// Unlike the other clients, this one sets no token header itself, so authentication
        /// depends on how the injected HttpClient was configured.
        /// </summary>
        private readonly HttpClient httpClient = httpClient;
        private readonly ILocalStorageService localStorageService = localStorageService!;

        public async Task<DtoForParent> ParentProfileAsync(string mobileNo)
        {
            DtoForParent parentInfo = new ();
            try
            {
                // The mobile number is URL encoded, so characters such as '+' or '&' do not alter
                // the query.
                HttpResponseMessage response = await httpClient.GetAsync("scomsinfo/api/1/Parents/profile/?mobileno=" + Uri.EscapeDataString(mobileNo)).ConfigureAwait(false);
                // Only 200 yields a profile; any other status not handled below returns the empty
                // DTO created above instead of null.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    parentInfo = await response.Content.ReadFromJsonAsync<DtoForParent>()!;
                }
                else if ((response.StatusCode == HttpStatusCode.NotFound) || (response.StatusCode == HttpStatusCode.NoContent))
                {
                    // NotFound and NoContent map to null, so callers must null-check despite the
                    // non-nullable return type.
                    return null!;
                }
            }
            catch (HttpRequestException ex)
            {
                // Rewrapping keeps only the message, discarding the status code and inner
                // exception.
                throw new HttpRequestException(ex?.Message);
            }
            return parentInfo;
        }

        public async Task<DtoForParent> ParentProfileAsync(int parentId)
        {
            try
            {
                var profile = await httpClient.GetFromJsonOrAsync<DtoForParent>($"scomsinfo/api/1/Parents/profilebyid?parentId={parentId}", null!).ConfigureAwait(false);
                return profile!;
            }
            catch (HttpRequestException ex)
            {
                // A 204 is answered with null above, before the empty body is read; a 404 throws,
                // so it is detected through the exception's status code.
                if (ex.StatusCode == HttpStatusCode.NotFound || ex.StatusCode == HttpStatusCode.NoContent)
                {
                    return null!;
                }
                // Other failures are rethrown with only the message, so the original StatusCode is
                // lost to callers.
                throw new HttpRequestException(ex?.Message);
            }
        }

        public async Task<List<DtoForParentDashboard>> ParentDashboardAsync(string status, short yearId, short officeId)
        {
            // The status string is interpolated without encoding, so values containing spaces or
            // '&' change the query.
            var parents = await httpClient.GetFromJsonAsync<List<DtoForParentDashboard>>($"scomsinfo/api/1/Parents/dashboard?status={status}&yearId={yearId}&officeId={officeId}").ConfigureAwait(false);
            return parents!;
        }

        /// <summary>
        /// Retrieves the profile information for a parent and their associated students based on the specified mobile
        /// number. 
        /// </summary>
        /// <param name="mobileNo">The mobile phone number used to locate the parent's profile. Must be a valid string matching the parent's
        /// registered mobile number.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains a DtoForParentProfile object with
        /// the parent's profile and student details.</returns>
        public async Task<DtoForParentProfile> ParentWithStudentsProfileAsync(string mobileNo)
        {
            // The mobile number is URL encoded; a non-success status throws
            // HttpRequestException.
            var profile = await httpClient.GetFromJsonAsync<DtoForParentProfile>($"scomsinfo/api/1/Parents/parentwithstudentsprofile/?mobileno=" + Uri.EscapeDataString(mobileNo)).ConfigureAwait(false);
            return profile!;
        }

        public async Task<DtoForParentProfile> ParentWithStudentsProfileAsync(int parentId)
        {
            var profile = await httpClient.GetFromJsonAsync<DtoForParentProfile>($"scomsinfo/api/1/Parents/parentwithstudentsprofilebyid/?parentId={parentId}").ConfigureAwait(false);
            return profile!;
        }

        public async Task<Response> UpdateParentProfileAsync(DtoForParent parent)
        {
            // The status code is not checked; an error body is deserialized the same way as a
            // success body.
            HttpResponseMessage response = await httpClient.PutAsJsonAsync("scomsinfo/api/1/parents/updateparent", parent).ConfigureAwait(false);
            string context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            })!;
        }

        /// <summary>
        /// Retrieves the short profile information for the parent of a specified student.
        /// </summary>
        /// <param name="studentId">The unique identifier of the student whose parent profile is to be retrieved</param>
        /// <returns>A DtoForParentShortProfile object containing the parent's short profile information, or null if no profile is
        /// found for the specified student.</returns>
        public async Task<DtoForParentShortProfile> GetParentShortProfileAsync(int studentId)
        {
            try
            {
                var parent = await httpClient.GetFromJsonOrAsync<DtoForParentShortProfile>($"scomsinfo/api/1/Parents/parentshortprofile?studentId={studentId}", null!).ConfigureAwait(false);

                return parent!;
            }
            catch (HttpRequestException ex)
            {
                // NotFound and NoContent map to null; everything else becomes a plain Exception
                // carrying only the message, so callers catching HttpRequestException will not
                // catch it.
                if (ex.StatusCode == HttpStatusCode.NotFound || ex.StatusCode == HttpStatusCode.NoContent)
                {
                    return null!;
                }
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Retrieves a list of parent profiles matching the specified search criteria.
        /// </summary>
        /// <remarks>The returned profiles contain only the minimum required information; use a detailed
        /// profile retrieval method for full parent information.</remarks>
        /// <param name="parentsProfile">A profile object containing one or more search terms used to find matching parent records. Property values such
        /// as name, mobile phone, or email can be specified to filter the results. Cannot be null.</param>
        /// <returns>A list of short parent profiles that match the provided search criteria.</returns>
        public async Task<List<DtoForParentShortProfile>> GetParentShortProfileAsync(DtoForGetParentsProfile parentsProfile)
        {
            // This overload posts the search criteria as the body instead of sending them in the
            // query string.
            HttpResponseMessage response = await httpClient.PostAsJsonAsync("scomsinfo/api/1/Parents/parentsshortprofile", parentsProfile).ConfigureAwait(false);
            string context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<List<DtoForParentShortProfile>>(context, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            })!;
        }

        public async Task ExecuteParentProfileUpdateAsync(short yearId)
        {
            // No body is sent and the response is discarded, so server-side failures are silent to
            // the caller.
            await httpClient.PutAsync($"scomsinfo/api/1/Parents/updateparentprofile?ayearId={yearId}", null).ConfigureAwait(false);
        }

        public async Task<Response> ParentMergeAsync(DtoForParentMerge parentMerge)
        {
            // The merge result is read from the body regardless of status code.
            HttpResponseMessage response = await httpClient.PutAsJsonAsync("scomsinfo/api/1/Parents/parentmerge", parentMerge).ConfigureAwait(false);
            string context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            })!;
        }

        public async Task<IEnumerable<DtoForParentDashboard>> GetParentsAsync()
        {
            try
            {
                var parents = await httpClient.GetFromJsonOrAsync<IEnumerable<DtoForParentDashboard>>("scomsinfo/api/1/Parents/parents", Enumerable.Empty<DtoForParentDashboard>()).ConfigureAwait(false);
                return parents!;
            }
            catch (HttpRequestException ex)
            {
                if (ex.StatusCode == HttpStatusCode.NotFound || ex.StatusCode == HttpStatusCode.NoContent)
                {
                    // Missing data is returned as an empty sequence rather than null, so callers
                    // can enumerate directly.
                    return Enumerable.Empty<DtoForParentDashboard>();
                }
                // Bare throw preserves the original exception and its StatusCode, unlike the
                // rewrapping in the profile methods.
                throw;
            }
        }

        /// <summary>
        /// Loads the parent profile for feereceive
        /// </summary>
        public async Task<IEnumerable<DtoForParentWithStudent>> GetParentsWithStudentsAsync(
            short yearId,
            short officeId = 0,
            short classId = 0,
            short sectionId = 0
)
        {
            try
            {
                // Zero for office, class or section is sent as-is; how the server treats zero as a
                // filter is decided there.
                var parents = await httpClient.GetFromJsonOrAsync<IEnumerable<DtoForParentWithStudent>>($"scomsinfo/api/1/Parents/parentswithstudents?yearId={yearId}&officeId={officeId}&classId={classId}&sectionId={sectionId}", Enumerable.Empty<DtoForParentWithStudent>()).ConfigureAwait(false);

                return parents!;
            }
            catch (HttpRequestException ex)
            {
                if (ex.StatusCode == HttpStatusCode.NotFound ||
                    ex.StatusCode == HttpStatusCode.NoContent)
                {
                    // NotFound and NoContent become an empty sequence so the fee-receive view can
                    // render with no parents.
                    return Enumerable.Empty<DtoForParentWithStudent>();
                }
                throw;
            }
        }

        public async Task<Response> AddParentAsync(DtoForParent parent)
        {
            HttpResponseMessage response = await httpClient.PostAsJsonAsync("scomsinfo/api/1/parents/addparent", parent).ConfigureAwait(false);
            string context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            })!;
        }

        public async Task<Response> DeleteParentAsync(int parentId)
        {
            // The delete outcome is reported only through the deserialized Response body.
            HttpResponseMessage response = await httpClient.DeleteAsync($"scomsinfo/api/1/parents/deleteparent?parentId={parentId}").ConfigureAwait(false);
            string context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            })!;
        }
    }
}
