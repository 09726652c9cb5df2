/*
 * Declares asynchronous submission of student sections and several overloaded reads, along with a
 * per-class lookup of shift sections.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General;

public interface IStudentSectionClient
{
   Task<Response> SubmitStudentSectionAsync( DtoForStudentSection studentSection );
   Task<List<DtoForStudentSection>> StudentSectionsAsync( );
   /// <summary>
   /// The argument list picks the overload. A single short binds here, as a class id, while no
   /// arguments binds to the overload above.
   /// </summary>
   Task<List<DtoForStudentSection>> StudentSectionsAsync( short classId );
   Task<DtoForStudentSection> StudentSectionAsync( short Id );
   /// <summary>
   /// Takes a section name together with a short id. The single-argument overload above takes only
   /// the id.
   /// </summary>
   Task<DtoForStudentSection> StudentSectionAsync( string sectionName, short Id );
   Task<List<DtoForShiftSection>> ShiftSectionAsync(short classId);
   }
