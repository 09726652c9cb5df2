/*
 * Declares async calls to save and read subjects, list the subjects set up for mark entry in a
 * class and exam type, and move subjects to the next year.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.Examination;

public interface ISubjectService
{
    Task<Response> SubmitSubjectAsync(DtoForSubject subject);
    Task<List<DtoForSubject>> SubjectsAsync();
    Task<List<DtoForSubject>> SubjectsAsync(short levelId);
    Task<DtoForSubject> SubjectAsync(short id);
    Task<List<DtoForSubjectsWithMark>> SubjectsForMarkEntryAsync(short classId, short examTypeId, short yearId);
    Task<Response> MoveSubjectsToNextYearAsync(DtoForMoveRecords moveRecords);
}
