/*
 * Declares asynchronous payroll operations. These read salary detail, year-to-date and main
 * records, generate, post and lock salaries, and read or update base salaries. All writes return a
 * Response.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.HRM;

public interface ICompensationsClient
{
   /// <summary>
   /// Takes an int staffId and an int smId, as does the year-to-date read below.
   /// </summary>
   Task<List<DtoForSalaryDetail>> GetSalaryDetailAsync(int staffId, int smId);
   Task<IEnumerable<DtoForSalaryYtd>> GetStaffYtdSalaryAsync(int staffId, int smId);
   Task<List<DtoForSalaryMain>> GetSalaryMainAsync(int staffId);
   Task<List<DtoForSalaryMain>> GetSalaryListAsync(int officeId);
   Task<DtoForSalaryWrapper> GetStaffPayrollAsync(int smId);
   Task<Response> GenerateSalaryAsync(GenerateSalaryDto salary);
   Task<Response> PostSalaryDetailsAsync( DtoForSalaryPost salary );
   Task<List<DtoForStaffBaseSalary>> GetBaseSalariesAsync();
   /// <summary>
   /// Sends the whole list of base salaries in one call.
   /// </summary>
   Task<Response> UpdateBaseSalariesAsync(List<DtoForStaffBaseSalary> baseSalaries);
   Task<Response> LockSalaryAsync(DtoForLockSalary lockSalary);
   }
