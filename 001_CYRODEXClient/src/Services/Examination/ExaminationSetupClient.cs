/*
 * Typed client for examination setup records. It has one POST that saves a setup and GETs that
 * fetch setups by id, by year and office, by year, class and exam type, or by year, office and
 * exam type. Unlike the evaluation services, it sets no auth header and uses the HttpClient
 * exactly as supplied. GET failures reach the caller as HttpRequestException from
 * GetFromJsonAsync.
 */
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms.Examinations;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.Examination
{
    public class ExaminationSetupClient : IExaminationSetupClient
    {
        private readonly HttpClient httpClient;

        public ExaminationSetupClient(HttpClient httpClient)
        {
            // Stored as given, so any authorization header must already be on this client.
            this.httpClient = httpClient;
        }

        /// <inheritdoc>
        public async Task<Response> SubmitExaminationSetupAsync(DtoForExaminationSetup examinationSetup)
        {
            // The status code is not checked: the body is deserialized into Response whatever the
            // outcome, and invalid JSON throws JsonException.
            var response = await httpClient.PostAsJsonAsync("examination/api/1/ExaminationSetup/submitexaminationsetup", examinationSetup).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        /// <inheritdoc>
        public async Task<DtoForExaminationSetup> GetExaminationSetupAsync(int id) =>
            await httpClient.GetFromJsonAsync<DtoForExaminationSetup>($"examination/api/1/ExaminationSetup/examinationsetup?id={id}").ConfigureAwait(false);

        /// <inheritdoc>
        public async Task<IEnumerable<DtoForExaminationSetup>> GetExaminationSetupsAsync(short yearId, short officeId) =>
            await httpClient.GetFromJsonAsync<IEnumerable<DtoForExaminationSetup>>($"examination/api/1/ExaminationSetup/examinationsetups?yearid={yearId}&officeid={officeId}").ConfigureAwait(false);

        /// <inheritdoc>
        public async Task<DtoForExaminationSetup> GetClassWiseExaminationSetupAsync(short yearId, short classId, short examTypeId) =>
            await httpClient.GetFromJsonAsync<DtoForExaminationSetup>($"examination/api/1/ExaminationSetup/classwiseexaminationsetup?yearid={yearId}&classId={classId}&examTypeId={examTypeId}").ConfigureAwait(false);

        /// <inheritdoc>
        public async Task<IEnumerable<DtoForExaminationSetup>> GetExaminationSetupsAsync(short yearId, short officeId, short examTypeId) =>
            await httpClient.GetFromJsonAsync<IEnumerable<DtoForExaminationSetup>>($"examination/api/1/ExaminationSetup/examtypesetups?yearId={yearId}&officeId={officeId}&examTypeId={examTypeId}").ConfigureAwait(false);
    }
}
