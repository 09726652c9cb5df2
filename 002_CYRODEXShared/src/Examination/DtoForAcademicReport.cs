/*
 * One per-subject report line with a type label, a count and remarks.
 */
namespace CYRODEX.Shared.Examination
{
    public class DtoForAcademicReport
    {
        public string SubjectName { get; set; }
        public string Type { get; set; }
        public int Nos { get; set; }
        public string Remarks { get; set; }
    }
}
