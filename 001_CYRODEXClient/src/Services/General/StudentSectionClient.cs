/*
 * Wraps the server's student section endpoints, all under one relative path, so the injected
 * HttpClient needs a base address. The read methods send GET requests and turn the JSON reply
 * straight into section or shift-section objects. The submit method POSTs a section and parses the
 * reply text itself.
 */
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.General
{
    public class StudentSectionClient : IStudentSectionClient
    {
        private readonly HttpClient httpClient;

        public StudentSectionClient(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }
        public async Task<DtoForStudentSection> StudentSectionAsync(short Id)
        {
            // GetFromJsonAsync throws HttpRequestException on a non-success status, so callers get
            // an exception rather than null for a failed lookup.
            return await httpClient.GetFromJsonAsync<DtoForStudentSection>($"/general/api/1/StudentSections/getstudentsection?Id={Id}").ConfigureAwait(false);
        }

        public async Task<DtoForStudentSection> StudentSectionAsync(string sectionName, short Id)
        {
            return await httpClient.GetFromJsonAsync<DtoForStudentSection>($"/general/api/1/StudentSections/getstudentsectionbyname?sectionName={sectionName}&Id={Id}").ConfigureAwait(false);
        }

        public async Task<List<DtoForShiftSection>> ShiftSectionAsync(short classId)
        {
            return await httpClient.GetFromJsonAsync<List<DtoForShiftSection>>($"/general/api/1/StudentSections/shiftsections?classId={classId}").ConfigureAwait(false);
        }

        public async Task<List<DtoForStudentSection>> StudentSectionsAsync()
        {
            return await httpClient.GetFromJsonAsync<List<DtoForStudentSection>>($"/general/api/1/StudentSections/getsections").ConfigureAwait(false);
        }

        public async Task<List<DtoForStudentSection>> StudentSectionsAsync(short classId)
        {
            return await httpClient.GetFromJsonAsync<List<DtoForStudentSection>>($"/general/api/1/StudentSections/getsectionsbyclass?classId={classId}").ConfigureAwait(false);
        }

        public async Task<Response> SubmitStudentSectionAsync(DtoForStudentSection studentSection)
        {
            // The status code is not checked, so an error reply's body is also parsed as a
            // Response.
            var response = await httpClient.PostAsJsonAsync("/general/api/1/StudentSections/submitsection", studentSection).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            // Plain JsonSerializer matches property names case-sensitively by default, unlike the
            // web defaults GetFromJsonAsync uses, so case-insensitivity is turned on here to
            // match.
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

    }
}
