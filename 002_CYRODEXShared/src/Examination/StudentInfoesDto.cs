/*
 * Flattens one student's enrolment, parent contact and balance details into a single list row.
 */
namespace CYRODEX.Shared.Examination
{
    public class StudentInfoesDto
    {
        public int RecNo { get; set; }
        public int StudentId { get; set; }
        public string StudentName { get; set; }
        /// <summary>
        /// The date of birth stays text, so its format is whatever the producer wrote.
        /// </summary>
        public string Dob { get; set; }
        public short RollNo { get; set; }
        public string ClassName { get; set; }
        public string SectionName { get; set; }
        public int ParentId { get; set; }
        public string ParentName { get; set; }
        public string MobileNo { get; set; }
        public string HouseName { get; set; }
        public string GroupName { get; set; }
        public short YearId { get; set; }
        public short OfficeId { get; set; }
        public short SectionId { get; set; }
        public short ClassId { get; set; }
        /// <summary>
        /// Balance is a double, so money sums can carry binary rounding error.
        /// </summary>
        public double Balance { get; set; }
        public string Status { get; set; }
    }
}
