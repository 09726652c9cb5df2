/*
 * Declares asynchronous reads of the offices linked to a user, plus adding and deleting one such
 * link. Both writes take the full DTO and return a Response.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General;

public interface IUserOfficeClient
{
   Task<List<DtoForUserOffice>> GetUserOfficesAsync( short scomsUserId );
   Task<Response> SubmitUserOfficeAsync( DtoForUserOffice userOffice );
   Task<Response> DeleteFromUserOfficeAsync( DtoForUserOffice userOffice );
   }
