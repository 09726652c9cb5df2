/*
 * Fetches one fiscal year by Id or all fiscal years from the general API, and posts a fiscal year,
 * deserializing the reply body into a Response with case-insensitive property names. The
 * single-item GET path has no leading slash while the list and submit paths do, so they resolve
 * differently when the base address carries a path.
 */
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.General;

public class FiscalYearClient(HttpClient httpClient) : IFiscalYearClient
{
    public async Task<DtoForFiscalYear?> FiscalYearAsync(short Id)
    {
        return await httpClient.GetFromJsonAsync<DtoForFiscalYear>($"general/api/1/FisCalYears/getfiscalyear?Id={Id}").ConfigureAwait(false);
    }

    public async Task<List<DtoForFiscalYear>> FiscalYearsAsync()
    {
        return await httpClient.GetFromJsonAsync<List<DtoForFiscalYear>>("/general/api/1/FisCalYears/getallfiscalyears").ConfigureAwait(false);
    }

    public async Task<Response?> SubmitFiscalYear(DtoForFiscalYear fiscalYear)
    {
        var response = await httpClient.PostAsJsonAsync("/general/api/1/FisCalYears/submitfisccalyear", fiscalYear).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }
}
