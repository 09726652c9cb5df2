/*
 * Reads student classes by id or by level, submits a class, and fetches a class's roll numbers for
 * a year, all through the injected HttpClient. The reads throw on a non-success status, while the
 * submit reads the body as Response whatever the status.
 */
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.General
{
    public class StudentClassClient : IStudentClassClient
    {
        private readonly HttpClient httpClient;

        public StudentClassClient(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        public async Task<DtoForStudentClasses> GetClassByIdAsync(short Id)
        {
            return await httpClient.GetFromJsonAsync<DtoForStudentClasses>($"/general/api/1/StudentClasses/getstudentclassbyid?Id={Id}").ConfigureAwait(false);
        }

        public async Task<List<DtoForStudentClasses>> GetClassesAsync(short levelId=0)
        {
            // levelId defaults to 0 and is then sent as levelId=0, so omitting the argument and
            // passing 0 produce the same request.
            return await httpClient.GetFromJsonAsync<List<DtoForStudentClasses>>($"/general/api/1/StudentClasses/getclasses?levelId={levelId}").ConfigureAwait(false);
        }

        public async Task<Response> SubmitClassesAsync(DtoForStudentClasses studentClasses)
        {
            var response = await httpClient.PostAsJsonAsync<DtoForStudentClasses>($"/general/api/1/StudentClasses/submitstudentclass", studentClasses).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions() { PropertyNameCaseInsensitive = true });
        }

        /// <summary>
        /// The next roll number and exam roll number of the class for the year.
        /// </summary>
        public async Task<DtoForRollNo> GetRollNoAsync(short classId, short nepaliYear)
        {
            // Both arguments are shorts written into the query as plain digits, so no escaping is
            // needed.
            return await httpClient.GetFromJsonAsync<DtoForRollNo>($"/general/api/1/StudentClasses/rollno?classId={classId}&nepaliYear={nepaliYear}").ConfigureAwait(false);
        }
    }
}
