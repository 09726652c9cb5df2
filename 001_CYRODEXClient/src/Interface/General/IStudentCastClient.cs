/*
 * Declares asynchronous submission of a student cast record, which returns a Response, and reads
 * of all records or of one by short id.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General;

public interface IStudentCastClient
{
   Task<Response> SubmitStudentCastAsync( DtoForStudentCast studentCast );
   Task<List<DtoForStudentCast>> GetStudentCastsAsync( );
   Task<DtoForStudentCast> GetStudentCastAsync( short Id );
   }
