/*
 * Flattened row for listing students, with class, group, shift, section, gender and house as
 * display text rather than ids; Year stays a Guid and Status a bool.
 */
using System;

namespace CYRODEX.Shared.Dtos.Students.StudentInfo
{
    public class DtoForStudentsDisplayInDashboard
    {
        /// <summary>
        /// Fully qualified System.Guid, the same type as Guid elsewhere.
        /// </summary>
        public System.Guid SId { get; set; }
        public short RollNo { get; set; }
        public string AdmNumber { get; set; } = null!;
        public string FirstName { get; set; } = null!;
        public string LastName { get; set; } = null!;
        public string ClassName { get; set; }= null!;
        public string GroupName { get; set; } = null!;
        public string Shift { get; set; } = null!;
        public string SectionName { get; set; }= null!;
        public string Gender { get; set; }= null!;
        public string HouseName { get; set; }= null!;
        public Guid Year { get; set; }
        public bool Status { get; set; }
    }
}
