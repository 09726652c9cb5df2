/*
 * Calls the server's office-calendar endpoints: an office's closed days in a range, a class's
 * open-day count, today's event, a year's calendar, and event submission. Each path here has no
 * leading slash, so it resolves relative to the path of the HttpClient's BaseAddress. Date and
 * year arguments are strings placed into the query as given, so they must already be in a format
 * the server parses.
 */
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.General;

public class OfficeCalendarClient : IOfficeCalendarClient
{
    private readonly HttpClient httpClient;

    public OfficeCalendarClient(HttpClient httpClient)
    {
        this.httpClient = httpClient;
    }

    public async Task<List<DtoForOfficeCalender>> GetOfficeClosedDaysAsync(string fromDate, string toDate, short officeId)
    {
        // fromDate and toDate go into the query unescaped, so they must not contain characters
        // such as &, # or spaces, which need URL encoding.
        return await httpClient.GetFromJsonAsync<List<DtoForOfficeCalender>>(
            $"general/api/1/OfficeCalendar/officeclosedDays?fromDate={fromDate}&toDate={toDate}&officeId={officeId}").ConfigureAwait(false);
    }

    public async Task<int?> GetClassOpenDaysAsync(string fromDate, string toDate, short classId)
    {
        // Deserializing to int? lets a JSON null body come back as null rather than throwing,
        // while a number body such as 18 gives 18.
        return await httpClient.GetFromJsonAsync<int?>(
            $"general/api/1/OfficeCalendar/classopendays?fromDate={fromDate}&toDate={toDate}&classId={classId}").ConfigureAwait(false);
    }

    public async Task<DtoForOfficeCalender> ToDayEventAsync(string todayDate)
    {
        return await httpClient.GetFromJsonAsync<DtoForOfficeCalender>(
            $"general/api/1/OfficeCalendar/todayevent?todayDate={todayDate}").ConfigureAwait(false);
    }

    public async Task<List<DtoForOfficeCalender>> OfficeCalenderAsync(string year)
    {
        return await httpClient.GetFromJsonAsync<List<DtoForOfficeCalender>>(
            $"general/api/1/OfficeCalendar/officecalender?year={year}").ConfigureAwait(false);
    }
    public async Task<Response> SubmitEventAsync(DtoForOfficeCalender officeCalender)
    {
        var response = await httpClient.PostAsJsonAsync<DtoForOfficeCalender>($"general/api/1/OfficeCalendar/submitevent", officeCalender).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return System.Text.Json.JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions() { PropertyNameCaseInsensitive = true });
    }
}
