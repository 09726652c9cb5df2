/*
 * Declares asynchronous submission and reading of student classes, plus a roll number lookup for a
 * class in a given year.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General;

public interface IStudentClassClient
{
   Task<Response> SubmitClassesAsync( DtoForStudentClasses studentClasses );
   /// <summary>
   /// Callers may omit levelId, which is then passed as 0.
   /// </summary>
   Task<List<DtoForStudentClasses>> GetClassesAsync(short levelId = 0);
   Task<DtoForStudentClasses> GetClassByIdAsync( short Id );

       /// <summary>
       /// Takes a short class id and a short nepaliYear, and returns a single roll number DTO.
       /// </summary>
       Task<DtoForRollNo> GetRollNoAsync(short classId, short nepaliYear);
   }
