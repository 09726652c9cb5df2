/*
 * Declares asynchronous reads of year records, including years for one student, and submission of
 * a year.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General;

public interface IYearClient
{
   Task<List<DtoForYear>> YearsAsync();
   Task<List<DtoForYear>> YearsAsync( int studentId );
   Task<DtoForYear> YearAsync( short aYearId );
   /// <summary>
   /// Returns only the id as a short, not the year record.
   /// </summary>
   Task<short> CurrentYearIdAsync( );
   Task<Response> SubmitYearAsync( DtoForYear year );
   }
