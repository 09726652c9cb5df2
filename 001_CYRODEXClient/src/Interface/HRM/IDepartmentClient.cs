/*
 * Declares asynchronous submission of a staff department and reads of all departments or of one by
 * short id.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.HRM;

public interface IDepartmentClient
{
   Task<Response> SubmitDepartmentAsync( DtoForStaffDepartment staffDepartment );
   Task<List<DtoForStaffDepartment>> DepartmentsAsync();
   Task<DtoForStaffDepartment> DepartmentAsync( short Id );
   }
