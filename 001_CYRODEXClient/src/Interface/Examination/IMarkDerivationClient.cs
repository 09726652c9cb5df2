/*
 * Declares async calls to save, read, delete and carry forward mark derivations, exchanged as
 * lists per class, exam type, year and office.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.Examination;

public interface IMarkDerivationClient
{
    Task<Response> SubmitMarkDerivationAsync(List<DtoForMarkDerivation> markDerivations);
    Task<List<DtoForMarkDerivation>> GetMarkDerivationAsync(short classId, short examTypeId,short aYearId,short officeId);
    Task<Response> DeleteMarkDerivationAsync(DtoForDeleteObject deleteObject);
    /// <summary>
    /// Takes the same DtoForMoveRecords type that ISubjectService uses to move subjects to the next
    /// year.
    /// </summary>
    Task<Response> MoveMarkDerivationToNextYearAsync(DtoForMoveRecords moveRecords);
}
