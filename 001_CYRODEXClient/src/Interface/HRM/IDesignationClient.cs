/*
 * Declares asynchronous submission of a staff designation and reads of all designations or of one
 * by short id.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.HRM;

public  interface IDesignationClient
{
   Task<Response> SubmitDesignationAsync( DtoForStaffDesignation designation );
   Task<List<DtoForStaffDesignation>> DesignationsAsync();
   Task<DtoForStaffDesignation> DesignationAsync( short Id );
   }
