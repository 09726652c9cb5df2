/*
 * Reads the office calendar for a year and the event for a given date from the scoms API, and
 * posts new events. The HttpClient's headers are prepared once, in the constructor.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;

namespace CYRODEX.Client.Services.General;
public class CalenderClient : ICalenderClient
{
    
    #region constructor
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService localStorageService;

    /// <summary>
    /// The local storage service is optional and defaults to null. Whatever value arrives is handed
    /// to HttpClientHelper.SetTokenInHeader together with the client before any request is sent.
    /// </summary>
    public CalenderClient(HttpClient httpClient, ILocalStorageService localStorageService=null)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
    }
    #endregion

    #region Public Methods

    public async Task<List<DtoForOfficeCalender>?> OfficeCalenderAsync(string year)
    {
        return await httpClient.GetFromJsonAsync<List<DtoForOfficeCalender>?>("/scoms/api/1/Calender/officecalender?year=" + year).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns the raw HttpResponseMessage, so the caller must check the status and read or dispose
    /// the content itself.
    /// </summary>
    public async Task<HttpResponseMessage?> SubmitEventAsync(DtoForOfficeCalender officeCalender)
    {
        return await httpClient.PostAsJsonAsync<DtoForOfficeCalender>("scoms/api/1/Calender/submitevent", officeCalender).ConfigureAwait(false);
    }
    public async Task<DtoForOfficeCalender?> TodayEventAsync(string todayDate)
    {
        return await httpClient.GetFromJsonAsync<DtoForOfficeCalender?>("/scoms/api/1/Calender/todayevent?todayDate=" + todayDate).ConfigureAwait(false);
    }
    #endregion
}
