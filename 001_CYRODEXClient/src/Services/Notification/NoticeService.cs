/*
 * Manages notices on the general service: fetching one notice or a date-filtered list, submitting
 * a multipart form, and deleting by id. The constructor configures the shared HttpClient's headers
 * once, before any of these calls.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Notification;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Text.Json;

namespace CYRODEX.Client.Services.Notification;
public class NoticeService : INoticeService
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService localStorageService;

    public NoticeService(HttpClient httpClient, ILocalStorageService localStorageService = null!)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
    }

    public async Task DeleteNoticeAsync(int noticeId)
    {
        // The response is not read, and DeleteAsync raises no exception for an error status, so
        // this method returns no outcome.
        await httpClient.DeleteAsync($"general/api/1/notifications/deletenotice?noticeId={noticeId}").ConfigureAwait(false);
    }

    public async Task<DtoForNotice> NoticeAsync(int noticeId)
    {
        return await httpClient.GetFromJsonAsync<DtoForNotice>($"/general/api/1/notifications/notice?noticeId={noticeId}").ConfigureAwait(false);
    }

    public async Task<List<DtoForNotice>> NoticesAsync(string fromDate = "", string toDate = "")
    {
        // Dates are concatenated unchanged, so with the defaults both keys are still sent, as
        // fromDate=&toDate=.
        return await httpClient.GetFromJsonAsync<List<DtoForNotice>>("/general/api/1/notifications/notices?fromDate=" + fromDate + "&toDate=" + toDate).ConfigureAwait(false);
    }
    public async Task<Response?> SubmitNoticeAsync(MultipartFormDataContent content)
    {
        // The caller builds the multipart body, including its parts and field names. The result is
        // nullable because a JSON null body deserializes to null.
        var response = await httpClient.PostAsync("/general/api/1/notifications/submitnotice", content).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions() { PropertyNameCaseInsensitive = true });
    }
}
