/*
 * Holds one exam row for a PDF routine: the subject, the date and the times, all kept as strings.
 */
namespace Allevik.Scoms.Shared.Dtos
{
    public class ExamRoutineForPdfDto
    {
        // Exam fields
        public string SubjectName { get; set; }

        public string BsDate { get; set; }
        public string Time { get; set; }
        public string StartTime { get; set; }
        public string ETime { get; set; }
    }
}
