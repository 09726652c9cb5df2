/*
 * Declares async calls to read calendar events for a date or a year and to submit an event.
 */
using CYRODEX.Shared.Scoms;
using System.Net.Http;

namespace CYRODEX.Client.Interface.General;

public interface ICalenderClient
{
    Task<DtoForOfficeCalender> TodayEventAsync(string todayDate);
    Task<List<DtoForOfficeCalender>> OfficeCalenderAsync(string year);
    /// <summary>
    /// Returns the raw HttpResponseMessage, so callers read status and body themselves, unlike the
    /// Response from IOfficeCalendarClient.
    /// </summary>
    Task<HttpResponseMessage> SubmitEventAsync(DtoForOfficeCalender officeCalender);
}
