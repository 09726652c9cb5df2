/*
 * Wraps an injected HttpClient to call the LessonPlan endpoints under documents/api/v1 for yearly,
 * terminal and daily plans. Each kind has the same four calls: list by a filter sent as a POST
 * body, fetch one by id through a GET query string, submit via POST, and delete via DELETE. The
 * methods share no state beyond the client, so they may be called in any order.
 */
using System.Net.Http.Json;
using Allevik.Scoms.Shared.Interface.Documentation;
using CYRODEX.Shared.Dtos.Students.Academic;
using CYRODEX.Shared.Dtos.Response;

namespace Allevik.Scoms.Shared.Services.Documentation;

/// <summary>
/// The paths are relative, so the injected client needs a BaseAddress for them to resolve.
/// </summary>
public class LessonPlanClient(HttpClient httpClient) : ILessonPlanClient
{
    /// <summary>
    /// A POST is used because the filter travels as a JSON body; the reply is parsed whatever its
    /// HTTP status.
    /// </summary>
    public async Task<IEnumerable<DtoForYearlyLessonPlan>> GetYearlyLessonPlansAsync(YearlyLessonPlanFilter lessonPlanFilter)
    {
        var response = await httpClient.PostAsJsonAsync($"documents/api/v1/LessonPlan/getyearlylessonplans", lessonPlanFilter).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<IEnumerable<DtoForYearlyLessonPlan>>().ConfigureAwait(false);
    }
    public async Task<DtoForYearlyLessonPlan> GetYearlyLessonPlanAsync(int id)
    {
        // GetFromJsonAsync throws HttpRequestException on a non-success status; for example, id 42
        // requests documents/api/v1/LessonPlan/getyearlylessonplan?id=42.
        return await httpClient.GetFromJsonAsync<DtoForYearlyLessonPlan>($"documents/api/v1/LessonPlan/getyearlylessonplan?id={id}").ConfigureAwait(false);
    }

    public async Task<Response> SubmitYearlyLessonPlanAsync(DtoForYearlyLessonPlan lessonPlan)
    {
        var response = await httpClient.PostAsJsonAsync($"documents/api/v1/LessonPlan/submityearlylessonplan", lessonPlan).ConfigureAwait(false);
        // The Response is read from the body without a status check, so a server-side failure
        // reaches callers only through what that body contains.
        return await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
    }
    
    public async Task<Response> DeleteYearlyLessonPlanAsync(int id)
    {
        // The id is an int, so interpolating it into the query string needs no escaping.
        var response = await httpClient.DeleteAsync($"documents/api/v1/LessonPlan/deleteyearlylessonplan?id={id}").ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
    }

    public async Task<IEnumerable<DtoForTerminalLessonPlan>> GetTerminalLessonPlansAsync(TerminalLessonPlanFilter lessonPlanFilter)
    {
        var response = await httpClient.PostAsJsonAsync($"documents/api/v1/LessonPlan/getterminallessonplans", lessonPlanFilter).ConfigureAwait(false);
        // The same filter-in-body pattern as the yearly list, typed for terminal plans.
        return await response.Content.ReadFromJsonAsync<IEnumerable<DtoForTerminalLessonPlan>>().ConfigureAwait(false);
    }
    
    public async Task<DtoForTerminalLessonPlan> GetTerminalLessonPlanAsync(int id)
    {
        // This throws on a non-success status, like the other by-id fetches.
        return await httpClient.GetFromJsonAsync<DtoForTerminalLessonPlan>($"documents/api/v1/LessonPlan/getterminallessonplan?id={id}").ConfigureAwait(false);
    }

    public async Task<Response> SubmitTerminalLessonPlanAsync(DtoForTerminalLessonPlan lessonPlan)
    {
        var response = await httpClient.PostAsJsonAsync($"documents/api/v1/LessonPlan/submitterminallessonplan", lessonPlan).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
    }
    
    public async Task<Response> DeleteTerminalLessonPlanAsync(int id)
    {
        var response = await httpClient.DeleteAsync($"documents/api/v1/LessonPlan/deleteterminallessonplan?id={id}").ConfigureAwait(false);
        // The delete outcome comes from the parsed Response body, not from the HTTP status.
        return await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
    }

    public async Task<IEnumerable<DtoForDailyLessonPlan>> GetDailyLessonPlansAsync(DailyLessonPlanFilter lessonPlanFilter)
    {
        var response = await httpClient.PostAsJsonAsync($"documents/api/v1/LessonPlan/getdailylessonplans", lessonPlanFilter).ConfigureAwait(false);
        // Daily plans are listed through the same POST-with-filter route shape.
        return await response.Content.ReadFromJsonAsync<IEnumerable<DtoForDailyLessonPlan>>().ConfigureAwait(false);
    }
    
    public async Task<DtoForDailyLessonPlan> GetDailyLessonPlanAsync(int id)
    {
        return await httpClient.GetFromJsonAsync<DtoForDailyLessonPlan>($"documents/api/v1/LessonPlan/getdailylessonplan?id={id}").ConfigureAwait(false);
    }

    public async Task<Response> SubmitDailyLessonPlanAsync(DtoForDailyLessonPlan lessonPlan)
    {
        var response = await httpClient.PostAsJsonAsync($"documents/api/v1/LessonPlan/submitdailylessonplan", lessonPlan).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
    }

    public async Task<Response> DeleteDailyLessonPlanAsync(int id)
    {
        var response = await httpClient.DeleteAsync($"documents/api/v1/LessonPlan/deletedailylessonplan?id={id}").ConfigureAwait(false);
        // An empty reply body makes ReadFromJsonAsync throw rather than return a Response.
        return await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
    }
}
