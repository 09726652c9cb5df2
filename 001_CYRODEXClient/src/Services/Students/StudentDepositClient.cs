/*
 * Sends student deposit records to the billing API and reads them back, with every call going
 * through the injected HttpClient. Add and update send the DTO as JSON and parse the reply body
 * into a Response, while the reads deserialize lists or single records from GET replies. No
 * authorization header is set here, so any token must already be on the HttpClient.
 */
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms.StudentTransaction;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.Students
{
    public class StudentDepositClient(HttpClient httpClient) : IStudentDepositClient
    {
        private readonly HttpClient httpClient = httpClient;
        
        /// <summary>
        /// The reply body is parsed whatever the status code, so an error reply is read as a
        /// Response too; an empty body makes Deserialize throw a JsonException.
        /// </summary>
        public async Task<Response> AddTransactionAsync(DtoForStudentDeposit studentDeposit)
        {
            HttpResponseMessage response = await httpClient.PostAsJsonAsync("/scomsbilling/api/1/StudentDeposit/studentdeposit", studentDeposit).ConfigureAwait(false);
            string content = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(content, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            })!;
        }

        /// <summary>
        /// Same as AddTransactionAsync but sent with PUT.
        /// </summary>
        public async Task<Response> UpdateTransactionAsync(DtoForStudentDeposit studentDeposit)
        {
            HttpResponseMessage response = await httpClient.PutAsJsonAsync("/scomsbilling/api/1/StudentDeposit/updatestudentdeposit", studentDeposit).ConfigureAwait(false);
            string context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            })!;
        }

        /// <summary>
        /// GetFromJsonAsync throws HttpRequestException on a non-success status, and a JSON null
        /// body comes back as null despite the non-nullable return type.
        /// </summary>
        public async Task<IEnumerable<DtoForStudentDeposit>> GetTransactionsAsync(int studentId)
        {
            var transactions = await httpClient.GetFromJsonAsync<IEnumerable<DtoForStudentDeposit>>($"scomsbilling/api/1/StudentDeposit/studentdeposits?studentId={studentId}").ConfigureAwait(false);
            return transactions!;
        }

        public async Task<DtoForStudentDeposit> GetTransactionAsync(int id)
        {
            var transactions = await httpClient.GetFromJsonAsync<DtoForStudentDeposit>($"scomsbilling/api/1/StudentDeposit/studentdepositbyid?id={id}").ConfigureAwait(false);
            return transactions!;
        }

        /// <summary>
        /// Sends no parameters, so the server alone decides what the summary covers.
        /// </summary>
        public async Task<IEnumerable<DtoForStudentDepositSummery>> GetDepositSummaryAsync()
        {
            var depositSummery = await httpClient.GetFromJsonAsync<IEnumerable<DtoForStudentDepositSummery>>("scomsbilling/api/1/StudentDeposit/depositsummery").ConfigureAwait(false);
            return depositSummery!;
        }
    }
}
