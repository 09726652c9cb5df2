/*
 * Declares async calendar calls: closed days for an office and open days for a class over string
 * date ranges, a day's event, a year's events, and event submission.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General;

public interface IOfficeCalendarClient
{
   Task<List<DtoForOfficeCalender>> GetOfficeClosedDaysAsync(string fromDate, string toDate,short officeId);
    /// <summary>
    /// Returns int?, so a null result must be handled separately from a count of 0.
    /// </summary>
    Task<int?> GetClassOpenDaysAsync(string fromDate, string toDate, short classId);
    Task<DtoForOfficeCalender> ToDayEventAsync(string todayDate);
    Task<List<DtoForOfficeCalender>> OfficeCalenderAsync(string year);
    Task<Response> SubmitEventAsync(DtoForOfficeCalender officeCalender);
}
