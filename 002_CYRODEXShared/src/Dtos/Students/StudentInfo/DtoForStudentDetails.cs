/*
 * Enrollment record of one student for an academic year. Class and section are required; shift,
 * group, house, hostel, bus stop, route, roll number and active status are optional.
 */
using CYRODEX.Shared.Enum;
using System;
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Dtos.Students.StudentInfo
{
    public class DtoForStudentDetails
    {
        public Guid DetailId { get; set; }
        public Guid OrgnId { get; set; }
        public Guid StudentID { get; set; }
        public int ODetailID { get; set; }
        /// <summary>
        /// RequiredAttribute only rejects null, so Guid.Empty still passes for ClassID and
        /// SectionID.
        /// </summary>
        [Required]
        public Guid ClassID { get; set; }
        [Required]
        public Guid SectionID { get; set; }
        public Guid ShiftID { get; set; }
        public Guid GroupID { get; set; }
        public Guid HouseID { get; set; }
        public Guid HostelID { get; set; }
        public Guid BusStopID { get; set; }
        public Guid AYearId { get; set; }
        public Guid OfficeId { get; set; }
        public ScholarShips ScholarShip { get; set; }
        public short RollNo { get; set; }
        public DsBr DsBr { get; set; }
        public string? SymbolNo { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// The drop date is kept as text, next to a Reason and the IsActive flag.
        /// </summary>
        public string? DropDate { get; set; }
        public string? Reason { get; set; }
        public bool FineRebet { get; set; }
        public Guid BusRouteID { get; set; }
        public string? CreatedBy { get; set; }
        public string? UpdatedBy { get; set; }
    }
}
