/*
 * Bundles overview counts and per-subject report rows into one academic summary result.
 */
namespace CYRODEX.Shared.Examination
{
    public class AcademicOverView
    {
        public List<DtoForAcademicOverView> AcademicOverViews { get; set; }
        public List<DtoForAcademicReport> AcademicReports { get; set; }
    }

}
