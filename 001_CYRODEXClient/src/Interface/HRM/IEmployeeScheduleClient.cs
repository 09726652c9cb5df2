/*
 * Declares asynchronous creation, update, deletion and reading of employee schedules. Single
 * schedules are identified by Guid, and per-staff lookups by int.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.HRM;

namespace CYRODEX.Client.Interface.HRM;

public  interface IEmployeeScheduleClient
{
    /// <summary>
    /// Creation takes a list, while the update below takes a single schedule.
    /// </summary>
    Task<Response> CreateEmployeeScheduleAsync(List<DtoForEmployeeSchedule> employeeSchedules);
    Task<Response> UpdateEmployeeScheduleAsync(DtoForEmployeeSchedule employeeSchedule);
    Task<Response> DeleteEmployeeScheduleAsync(Guid scheduleId);
    /// <summary>
    /// A Guid argument binds here and returns one schedule. An int staff id binds to the next
    /// overload and returns a sequence.
    /// </summary>
    Task<DtoForEmployeeSchedule> GetEmployeeScheduleAsync(Guid scheduleId);
    Task<IEnumerable<DtoForEmployeeSchedule>> GetEmployeeScheduleAsync(int staffId);
    Task<IEnumerable<DtoForEmployeeSchedule>> GetEmployeeSchedulesAsync();
}
