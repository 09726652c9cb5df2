/*
 * Lists one exam type for a student with its publish flag and a MasterId.
 */
namespace CYRODEX.Shared.Examination
{
    public class StudentAcademicExamTypeDto
    {
        public short ExamTypeId { get; set; }
        public string ExamType { get; set; }
        public bool IsPublished { get; set; }
        public int MasterId { get; set; }
    }
}
