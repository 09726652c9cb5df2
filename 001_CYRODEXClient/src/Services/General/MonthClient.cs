/*
 * Reads one month by id or the full list of months from the general API; neither call catches
 * errors, so a non-success status throws HttpRequestException to the caller.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Services.General
{
    public class MonthClient : IMonthClient
    {
        private readonly HttpClient httpClient;
        public MonthClient(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }
         
        public async Task<DtoForMonth> GetMonthAsync(short Id)
        {
            // Id is sent as decimal text, e.g. 5 gives getmonth?Id=5.
            return await httpClient.GetFromJsonAsync<DtoForMonth>($"/general/api/1/Months/getmonth?Id={Id}").ConfigureAwait(false);
        }

        public async Task<List<DtoForMonth>> GetMonthsAsync()
        {
            return await httpClient.GetFromJsonAsync<List<DtoForMonth>>($"/general/api/1/Months/getmonths").ConfigureAwait(false);
        }
    }

}
