/*
 * One daily lesson plan: the class, section, group, subject and teacher by id and by display name,
 * the date as text, the lesson, and its objectives, materials, methodology and evaluation texts.
 */
namespace CYRODEX.Shared.Dtos.Students.Academic;

public class DtoForDailyLessonPlan
{
    public int Id { get; set; }
    public string SubjectName { get; set; }
    public string Lesson { get; set; }
    public string ClassName { get; set; }
    public string SectionName { get; set; }
    public string GroupName { get; set; }
    public string TeacherName { get; set; }
    public string Date { get; set; }
    public int ClassId { get; set; }
    public int SectionId { get; set; }
    public int GroupId { get; set; }
    public int SubjectId { get; set; }
    public int OfficeId { get; set; }
    public int CreatedBy { get; set; }
    public int LastUpdatedBy { get; set; }
    public string Evaluation { get; set; }
    public string TeachingMaterials { get; set; }
    public string TeachingMethodology { get; set; }
    public string Objectives { get; set; }
    public int TeacherId { get; set; }
    /// <summary>
    /// TotalCount is a per-row field, so any count covering more than one plan has to be repeated
    /// on each row.
    /// </summary>
    public int TotalCount { get; set; }
}
