/*
 * Declares asynchronous reads of management relations: the head employee, every employee paired
 * with a manager, and a single employee's manager, hierarchy or manager profile.
 */
using CYRODEX.Shared.HRM.Staff;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.HRM;

public interface IManagerClient
{
    /// <summary>
    /// Takes no arguments and returns a single manager DTO.
    /// </summary>
    Task<DtoForManagerInfo> GetHeadOfEmployeeAsync();
    Task<IEnumerable<DtoForEmployeeWithManager>> GetEmployeesWithManagerAsync();
    Task<DtoForEmployeeWithManager> GetEmployeeWithManagerAsync(int employeeId);
    Task<DtoForEmployeeWithManager> GetEmployeeHierarchyAsync(int employeeId);
    Task<DtoForEmployeeWithManager> GetManagerProfileAsync(int employeeId);
}
