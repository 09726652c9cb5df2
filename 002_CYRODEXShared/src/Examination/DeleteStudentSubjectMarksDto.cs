/*
 * Identifies the marks entry to delete by tenant, class, section, subject, student, year and
 * office, with a flag for optional subjects.
 */
namespace CYRODEX.Shared.Examination
{
    public class DeleteStudentSubjectMarksDto
    {
        public string TenantId { get; set; }
        public short ClassId { get; set; }
        public short SectionId { get; set; }
        public short SubjectId { get; set; }
        public int StudentId { get; set; }
        public short YearId { get; set; }
        public short OfficeId { get; set; }
        public bool IsOptional { get; set; }
    }
}
