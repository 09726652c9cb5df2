/*
 * Read model of a new admission's parent and address data. It carries both display names and
 * numeric ids for occupations, state, district and municipality.
 */
using System;


namespace CYRODEX.Shared.Dtos.Students.NewAdmission
{
    public class DtoForGetStudentParentInfo
    {
        public Guid NewAdmissionId { get; set; }
        public string? FFirstName { get; set; }
        public string? FLastName { get; set; }
        public string? MFirstName { get; set; }
        public string? MLastName { get; set; }
        public string? HPhoneNo { get; set; }
        public string? MobileNo { get; set; }
        public string? OPhoneNo { get; set; }
        public string? WardNo { get; set; }
        public string? Tole { get; set; }
        public string? FOccupation { get; set; }
        public string? MOccupation { get; set; }
        /// <summary>
        /// These name fields pair with the id fields below, such as StateName with StatesID;
        /// nothing here keeps the two in step.
        /// </summary>
        public string? StateName { get; set; }
        public string? DistrictName { get; set; }
        public string? MunicipalityName { get; set; }
        public int FOccupationId { get; set; }
        public int MOccupationId { get; set; }
        public int StatesID { get; set; }
        public int DistrictId { get; set; }
        public int MunicipalityId { get; set; }
    }
}
