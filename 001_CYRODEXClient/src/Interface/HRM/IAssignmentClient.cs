/*
 * Declares asynchronous operations for teacher assignments. These cover class teacher lookup and
 * submission, per-staff assignment lists, deletion by int id, the classes and sections assigned to
 * a teacher, subjects for mark entry, and teacher schedules.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.HRM;

public interface IAssignmentClient
{
   Task<DtoForClassTeacherInfo> GetClassTeacherInfoAsync( short classId, short sectionId, short yearId );
   Task<Response> SubmitAssignmentAsync( DtoForClassTeacherInfo classTeacher );
   Task<List<DtoForClassTeacherInfo>> GetTeacherAssignmentAsync(short yearId, short staffId);
   Task<Response> DeleteAssignmentAsync(int assignmentId);
   Task<List<DtoForStudentClasses>> GetTeacherAssignedClassAsync(short staffId, short yearId);
   /// <summary>
   /// Narrows the classes above to one class's sections, so it takes the same staff and year ids
   /// plus a classId.
   /// </summary>
   Task<List<DtoForStudentSection>> GetTeacherAssignedSectionAsync(short staffId, short yearId, short classId);
   /// <summary>
   /// Needs all five short ids, including the exam type, to pick the subjects.
   /// </summary>
   Task<List<DtoForSubjectsWithMark>> GetTeacherSubjectsForMarkEntryAsync( short classId, short sectionId, short examTypeId, short yearId, short staffId );
   /// <summary>
   /// This overload takes four shorts, keyed by class and section. The next takes int year and
   /// staff ids with officeId defaulting to 0, so a call with two ints binds there.
   /// </summary>
   Task<IEnumerable<DtoForTeacherSchedule>> GetTeacherScheduleAsync(short classId, short sectionId, short officeId, short yearId);
   Task<IEnumerable<DtoForTeacherSchedule>> GetTeacherScheduleAsync(int yearId, int staffId, int officeId = 0);
}
