/*
 * Reads shifts over the injected HttpClient: all shifts, one by id, or those of one class. Each
 * read goes through GetFromJsonAsync, which throws HttpRequestException on a non-success status.
 */
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;

namespace CYRODEX.Client.Services.General
{
    public class ShiftClient : IShiftClient
    {
        private readonly HttpClient httpClient;

        public ShiftClient(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        public async Task<List<DtoForShift>> GetShftsAsync()
        {
            return await httpClient.GetFromJsonAsync<List<DtoForShift>>($"/general/api/1/Shifts/getshifts").ConfigureAwait(false);
        }

        public async Task<DtoForShift> GetShiftAsync(short id)
        {
            return await httpClient.GetFromJsonAsync<DtoForShift>($"/general/api/1/Shifts/getshift?Id={id}").ConfigureAwait(false);
        }

        public async Task<List<DtoForShift>> GetShiftsByClassAsync(short classId)
        {
            // A JSON null body returns null rather than an empty list, so callers that iterate the
            // result get null in that case.
            return await httpClient.GetFromJsonAsync<List<DtoForShift>>($"/general/api/1/Shifts/shiftsbyclass?classId={classId}").ConfigureAwait(false);
        }
    }
}
