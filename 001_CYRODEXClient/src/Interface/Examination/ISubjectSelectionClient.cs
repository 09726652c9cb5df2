/*
 * Declares async calls to save a student subject selection and to read it back for a year, office,
 * class, subject and optional section.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.Examination;
public interface ISubjectSelectionClient
{
    Task<Response> SubmitSubjectSelectionAsync(DtoForStudentSubject studentSubject);
    Task<DtoForStudentSubject> GetStudentSubjectAsync(int yearId, int officeId, short classId, short subjectId, short sectionId = 0);
}
