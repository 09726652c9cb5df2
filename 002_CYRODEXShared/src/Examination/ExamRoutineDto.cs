/*
 * Describes one scheduled exam of a subject for a class, exam type, academic year, office and
 * tenant, with creation and modification audit fields.
 */
namespace CYRODEX.Shared.Examination
{
    public class ExamRoutineDto
    {
        public int Id { get; set; }
        public int ClassId { get; set; }
        public int ExamTypeId { get; set; }
        public int SubjectId { get; set; }
        public string SubjectName { get; set; }
        public int AyearId { get; set; }
        /// <summary>
        /// The date is kept as text, unlike the DateTime time fields below.
        /// </summary>
        public string BsDate { get; set; }
        public int OfficeId { get; set; }
        public short GroupId { get; set; }
        public string GroupType { get; set; }
        public DateTime eTime { get; set; }
        public short cUserId { get; set; }
        public DateTime cDate { get; set; }
        public short mUserId { get; set; }
        public DateTime mDate { get; set; }
        public string TenantId { get; set; }
        public bool IsApplicable { get; set; }
        public DateTime StartTime { get; set; }
    }
}
