/*
 * Carries one student's row for a batch update of student records. It mixes display text (section,
 * house, group, cast and religion names, parents' names and phones) with the numeric ids for
 * class, shift, section, group, house, cast, religion and academic year, and it derives from
 * ClientTenant. A name and an id for the same thing, such as SectionName and SectionID, are
 * separate properties, and nothing here keeps them in step.
 */
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.Scoms;

public class DtoForStudentBatchUpdate : ClientTenant
{
    public int StudentID { get; set; }
    public string RegistrationNo { get; set; }
    public string? RegDate { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Dob { get; set; }
    public string? SectionName { get; set; }
    public short RollNo { get; set; }
    public string? Gender { get; set; }
    public string? HouseName { get; set; }
    public string? GroupType { get; set; }
    public string? CastName { get; set; }
    public string? ReligionName { get; set; }
    public string? FatherFirstName { get; set; }
    public string? FatherLastName { get; set; }
    public string? FatherMobileNo { get; set; }
    public string? FatherPhoneNo { get; set; }
    public string? MotherFirstName { get; set; }
    public string? MotherLastNae { get; set; }
    public decimal Height { get; set; }
    public decimal Weight { get; set; }
    public string? BloodGroup { get; set; }
    public string? Email { get; set; }
    public short ClassID { get; set; }
    public short ShiftID { get; set; }
    public short SectionID { get; set; }
    public short GroupID { get; set; }
    public short HouseID { get; set; }
    public short CastID { get; set; }
    public short ReligionID { get; set; }
    public short AYearID { get; set; }
}
