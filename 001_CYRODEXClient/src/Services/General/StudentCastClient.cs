/*
 * Reads one student cast or all of them and submits one over the injected HttpClient. The submit
 * deserializes the body case-insensitively into Response, regardless of status.
 */
using CYRODEX.Client.Interface;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Diagnostics.Metrics;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.General
{
    public class StudentCastClient : IStudentCastClient
    {
        private readonly HttpClient httpClient;
        private readonly ITenantService tenantService;
        
        public StudentCastClient(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        public async Task<DtoForStudentCast> GetStudentCastAsync(short Id)
        {
            // A JSON null body gives a null DtoForStudentCast rather than an exception, while an
            // error status throws HttpRequestException.
            return await httpClient.GetFromJsonAsync<DtoForStudentCast>
                ($"general/api/1/StudentCast/getstudentcast?Id={Id}").ConfigureAwait(false);
        }

        public async Task<List<DtoForStudentCast>> GetStudentCastsAsync()
        {
            return await httpClient.GetFromJsonAsync<List<DtoForStudentCast>>
                ($"general/api/1/StudentCast/getstudentcasts").ConfigureAwait(false);
        }

        public async Task<Response> SubmitStudentCastAsync(DtoForStudentCast studentCast)
        {
            // This POST path starts with a slash while the reads do not. With a BaseAddress that
            // carries a path, the two therefore resolve to different URLs.
            var response = await httpClient.PostAsJsonAsync<DtoForStudentCast>
                ($"/general/api/1/StudentCast/submitstudentcast", studentCast).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions() { PropertyNameCaseInsensitive = true });
        }
    }
}
