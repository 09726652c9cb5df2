/*
 * Bundles lookup lists into one response: provinces, districts, municipalities, bus routes and
 * stops, banks, fiscal and academic years, free types, groups, hobbies, houses, months,
 * nationalities, occupations, offices, relations, religions, shifts, casts, classes, sections,
 * user offices, staff groups, departments, designations and levels. No list has an initializer, so
 * any list the filler skips stays null, and readers must check for that.
 */
using CYRODEX.Shared.Dtos.Address;

namespace CYRODEX.Shared.Scoms;

public class DtoForScomsMasterData
{
    /// <summary>
    /// Province entries use the DtoForGetAllStates type from the address namespace.
    /// </summary>
    public List<DtoForGetAllStates> Provinces { get; set; }
    public List<DtoForGetAllDistricts> Districts { get; set; }
    public List<DtoForGetAllMunicipalities> Municipalities { get; set; }
    public List<DtoForBusRoute> BusRoutes { get; set; }
    public List<DtoForBusRouteStop> BusRouteStops { get; set; }
    public List<DtoForBusStop> BusStops { get; set; }
    public List<DtoForBankInfoes> BankInfoes { get; set; }
    public List<DtoForFiscalYear> FiscalYears { get; set; }
    public List<DtoForFreeTypes> FreeTypes { get; set; }
    public List<DtoForGroupType> GroupTypes { get; set; }
    public List<DtoForHobbies> Hobbies { get; set; }
    public List<DtoForHouse> Houses { get; set; }
    public List<DtoForMonth> Months { get; set; }
    public List<DtoForNationality> Nationalities { get; set; }
    public List<DtoForOccupation> Occupations { get; set; }
    public List<DtoForOfficeDetail> Offices { get; set; }
    public List<DtoForRelation> Relations { get; set; }
    public List<DtoForReligion> Religions { get; set; }
    public List<DtoForShift> Shifts { get; set; }
    public List<DtoForStudentCast> StudentCasts { get; set; }
    public List<DtoForStudentClasses> StudentClasses { get; set; }
    public List<DtoForStudentSection> StudentSections { get; set; }
    public List<DtoForUserOffice> UserOffices { get; set; }
    public List<DtoForYear> Years { get; set; }
    public List<DtoForScomsStaffGroup> StaffGroups { get; set; }
    public List<DtoForStaffDepartment> StaffDepartments { get; set; }
    public List<DtoForStaffDesignation> StaffDesignations { get; set; }
    public List<DtoForLevels> Levels { get; set; }
}
