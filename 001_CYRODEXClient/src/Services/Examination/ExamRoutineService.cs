/*
 * Wraps the exam routine endpoints of the examination API. It lists routines for an office, year,
 * exam type, class and optional group, submits an edited routine list, and fetches admit-card data
 * for one section. Each call builds its URL from its arguments, sends it through the HttpClient
 * prepared in the constructor, and maps the JSON reply to shared DTOs.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Examination;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.Examination;

public class ExamRoutineService : IExamRoutineService
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService localStorageService;

    /// <summary>
    /// The local storage service is optional and defaults to null. Both it and the HttpClient go to
    /// HttpClientHelper.SetTokenInHeader once, before this instance makes any request.
    /// </summary>
    public ExamRoutineService(HttpClient httpClient, ILocalStorageService localStorageService = null)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
    }

    /// <summary>
    /// A defaulted groupId is still sent, so officeId 1, yearId 2, examTypeId 3 and classId 4 give
    /// "...list?officeId=1&amp;yearId=2&amp;examTypeId=3&amp;classId=4&amp;groupId=0".
    /// GetFromJsonAsync throws on a non-success status rather than returning a value.
    /// </summary>
    public async Task<List<ExamRoutineDto>> ExamRoutineListAsync(short officeId, short yearId,short examTypeId, short classId, short groupId = 0)
    {
        return await httpClient.GetFromJsonAsync<List<ExamRoutineDto>>
            ($"/examination/api/1/ExamRoutine/list?officeId={officeId}&yearId={yearId}&examTypeId={examTypeId}&classId={classId}&groupId={groupId}").ConfigureAwait(false);

    }
    public async Task<CYRODEX.Shared.Dtos.Response.Response> SubmitRuotineAsync(List<ExamRoutineDto> routine)
    {
        // The status code is not checked, so the reply body is parsed into a Response whatever the
        // outcome.
        var response = await httpClient.PostAsJsonAsync("/examination/api/1/ExamRoutine/submit", routine).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return System.Text.Json.JsonSerializer.Deserialize<CYRODEX.Shared.Dtos.Response.Response>(context, new System.Text.Json.JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        });
    } 
    /// <summary>
    /// The groupId default of 0 is sent in the query as with the routine list.
    /// </summary>
    public async Task<List<DtoForAdmitCard>> AdmitCardsAsync(short officeId, short yearId, short examTypeId, short classId, short sectionId,short groupId = 0)
    {
        return await httpClient.GetFromJsonAsync<List<DtoForAdmitCard>>
            ($"/examination/api/1/ExamRoutine/admitcards?officeId={officeId}&yearId={yearId}&examTypeId={examTypeId}&classId={classId}&sectionId={sectionId}&GroupId={groupId}").ConfigureAwait(false);

    }
}
