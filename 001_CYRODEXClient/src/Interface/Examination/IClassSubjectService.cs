/*
 * Declares async calls that manage which subjects a class has in a given year and office, along
 * with class periods, teacher-subject assignments, and moving class subjects into the next year.
 * Writes return a Response, and reads return DTOs or lists of them.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.Examination;

public interface IClassSubjectService
{
    Task<Response> SubmitClassSubjectAsync(DtoForClassSubject classSubject);
    /// <summary>
    /// Three overloads narrow the list step by step: by year only, then by class, then by exam
    /// type.
    /// </summary>
    Task<List<DtoForClassSubject>> ClassSubjectsAsync(short ayearId);
    Task<DtoForClassSubject> ClassSubjectInfoAsync(short id);
    Task<List<DtoForClassSubject>> ClassSubjectsAsync(short ayearId, short classId);
    Task<List<DtoForClassSubject>> ClassSubjectsAsync(short ayearId, short classId, short examTypeId);
    Task<List<DtoForClassSubject>> ClassWiseSubjectAsync(short classId, short yearId, short officeId );
    /// <summary>
    /// A class subject is removed by class, subject, year, office and level together, not by a
    /// single id.
    /// </summary>
    Task<Response> DeleteClassSubjectAsync(short classId, short subjectId, short yearId , short officeId, short levelId);
    Task<Response> UpdateClassSubjectAsync(List<DtoForUpdateClassSubect> classSubjects);
    Task<List<DtoForOptionalSubjects>> OptionalClassSubjectsAsync(short classId, short yearId, short officeId);
    Task<List<StudentClassPeriodDto>> GetClassPeriodListAsync(int classId);
    Task<Response> SaveClassPeriodAsync(StudentClassPeriodDto classPeriod);
    /// <summary>
    /// This overload saves a list of periods in one call, while the one above saves a single
    /// period.
    /// </summary>
    Task<Response> SaveClassPeriodAsync(List<StudentClassPeriodDto> classPeriods);
    Task<List<DtoForTeacherSubject>> GetClassSubjectsPeriodAsync(short classId, short sectionId, short officeId, short yearId);
    Task<Response> SubmitTeacherSubjectsAsync(DtoForTeacherSubject subjects);
    Task<Response> DeleteTeacherSubjectsAsync(int id);
    Task<Response> MoveClassSubjectsToNextYearAsync(DtoForMoveRecords moveRecords);
}
