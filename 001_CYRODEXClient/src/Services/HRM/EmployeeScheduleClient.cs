/*
 * Sends employee schedule requests under allevikhrm/api/1/EmployeeSchedule. A list of schedules is
 * created in one POST, a single schedule is updated by PUT or deleted by its Guid, and reads
 * return one schedule by Guid, a sequence for one staff member, or all schedules. Writes read the
 * reply body whatever the status and deserialize it case-insensitively into a Response, so an
 * empty body throws JsonException. Reads use GetFromJsonAsync, which throws HttpRequestException
 * on a non-success status. The constructor only stores the HttpClient and calls no header helper.
 */
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.HRM;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.HRM;

public class EmployeeScheduleClient: IEmployeeScheduleClient
{
    private readonly HttpClient httpClient;

    public EmployeeScheduleClient(HttpClient httpClient)
    {
        this.httpClient = httpClient;
    }

    public async Task<Response> CreateEmployeeScheduleAsync(List<DtoForEmployeeSchedule> employeeSchedules)
    {
        // The whole list is serialized as one JSON array, so every schedule reaches the server in
        // a single request.
        HttpResponseMessage response = await httpClient.PostAsJsonAsync("/allevikhrm/api/1/EmployeeSchedule/createemployeeschedule", employeeSchedules).ConfigureAwait(false);
        string context = await response.Content.ReadAsStringAsync();
        JsonSerializerOptions options = new JsonSerializerOptions()
        {
            PropertyNameCaseInsensitive = true
        };
        return JsonSerializer.Deserialize<Response>(context, options);
    }

    public async Task<Response> UpdateEmployeeScheduleAsync(DtoForEmployeeSchedule employeeSchedule)
    {
        HttpResponseMessage response = await httpClient.PutAsJsonAsync("/allevikhrm/api/1/EmployeeSchedule/updateemployeeschedule", employeeSchedule).ConfigureAwait(false);
        string context = await response.Content.ReadAsStringAsync();
        JsonSerializerOptions options = new JsonSerializerOptions()
        {
            PropertyNameCaseInsensitive = true
        };
        return JsonSerializer.Deserialize<Response>(context, options);
    }

    public async Task<Response> DeleteEmployeeScheduleAsync(Guid scheduleId)
    {
        // The Guid is written in its default hyphenated 36-character form, which needs no URL
        // escaping.
        HttpResponseMessage response= await httpClient.DeleteAsync($"/allevikhrm/api/1/EmployeeSchedule/deleteemployeeschedule?scheduleId={scheduleId}").ConfigureAwait(false);
        string context = await response.Content.ReadAsStringAsync();
        JsonSerializerOptions options = new JsonSerializerOptions()
        {
            PropertyNameCaseInsensitive = true
        };
        return JsonSerializer.Deserialize<Response>(context, options);
    }

    public async Task<DtoForEmployeeSchedule> GetEmployeeScheduleAsync(Guid scheduleId)
    {
        return await httpClient.GetFromJsonAsync<DtoForEmployeeSchedule>($"/allevikhrm/api/1/EmployeeSchedule/getemployeeschedulebyId?scheduleId={scheduleId}")
                .ConfigureAwait(false);
    }

    /// <summary>
    /// This overload is chosen by argument type. A Guid selects the single-schedule endpoint above,
    /// and an int staff id returns that staff member's schedules.
    /// </summary>
    public async Task<IEnumerable<DtoForEmployeeSchedule>> GetEmployeeScheduleAsync(int staffId)
    {
        return await httpClient.GetFromJsonAsync<IEnumerable<DtoForEmployeeSchedule>>($"/allevikhrm/api/1/EmployeeSchedule/getemployeeschedule?staffId={staffId}")
            .ConfigureAwait(false);
    }

    public async Task<IEnumerable<DtoForEmployeeSchedule>> GetEmployeeSchedulesAsync()
    {
        return await httpClient.GetFromJsonAsync<IEnumerable<DtoForEmployeeSchedule>>("/allevikhrm/api/1/EmployeeSchedule/getemployeeschedules").ConfigureAwait(false);
    }
}
