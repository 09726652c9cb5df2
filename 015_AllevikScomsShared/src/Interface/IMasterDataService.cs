/*
 * Loads master and reference lists: offices, fiscal years, address lists, academic setup, staff
 * setup and personal-detail choices such as religions or hobbies, plus blood group names and the
 * next roll numbers. Every method is async and returns a list or a DTO. Two methods take their
 * clients and local storage as optional arguments rather than relying on the implementation's own.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Address;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared.Dtos;
using System.Collections.Generic;

namespace Allevik.Scoms.Shared.Interface
{
    public interface IMasterDataService
    {
        /// <summary>
        /// Fiscal years here come as DtoForFiscalYear, while IFiscalYearService returns a
        /// FiscalYearResponse for the current one.
        /// </summary>
        Task<List<DtoForFiscalYear>> GetFiscalYearsAsync();
        Task<List<DtoForOfficeDetail>> GetOffices();
        /// <summary>
        /// GetUserOffices and GetUserOfficesAsync share a return type but are separate members, and
        /// every implementation must supply both.
        /// </summary>
        Task<List<DtoForUserOffice>> GetUserOffices();
        Task<List<DtoForUserOffice>> GetUserOfficesAsync();
        /// <summary>
        /// Each optional client and the ILocalStorageService default to null!, which only silences
        /// nullable warnings; an omitted argument arrives as null, so a caller may pass just the
        /// clients it has and the implementation must cope with the rest being null.
        /// </summary>
        Task<List<DtoForOfficeDetail>> GetOfficesListAsync(IOccupationClient occupationClient = null!, IAddressClient addressClient = null!, ILevelsClient levelsClient = null!, IStudentClassClient classClient = null!, IMonthClient monthClient = null!, IStudentSectionClient sectionClient = null!, IYearClient yearClient = null!, IFiscalYearClient fiscalYearClient = null!, IOfficeClient officeClient = null!, IUserOfficeClient userOfficeClient = null!, IHouseClient houseClient = null!, IReligionClient religionClient = null!, IRelationClient relationClient = null!, IStudentCastClient castClient = null!, INationalityClient nationalityClient = null!, IFreeTypeClient freeTypeClient = null!, IHobbiesClient hobbiesClient = null!, IGroupTypeClient groupTypeClient = null!, IGroupClient groupClient = null!, IDesignationClient designationClient = null!, IShiftClient shiftClient = null!, IDepartmentClient departmentClient = null!, ILocalStorageService localStorageService = null!);
        Task<List<DtoForGetAllStates>> GetStatesAsync();
        Task<List<DtoForGetAllDistricts>> GetDistrictsAsync();
        Task<List<DtoForGetAllMunicipalities>> GetMunicipalitiesAsync();
        Task<List<DtoForOccupation>> GetOccupationsAsync();

        /// <summary>
        /// Academic setup lists: levels, classes, sections, shifts and group types, each fetched by
        /// its own call.
        /// </summary>
        Task<List<DtoForLevels>> GetLevelsAsync();
        Task<List<DtoForStudentClasses>> GetClassesAsync();
        Task<List<DtoForStudentSection>> GetSectionsAsync();
        Task<List<DtoForShift>> GetShiftsAsync();
        Task<List<DtoForGroupType>> GetGroupTypesAsync();
        /// <summary>
        /// The active classes and sections kept in local storage under "studentClasses" and
        /// "studentSections" (read there by Class Teacher Setup and the section and result
        /// screens), fetched and stored when missing. The section method's clients go unused.
        /// </summary>
        Task<List<DtoForStudentClasses>> GetClassFromCacheAsync();
        /// <summary>
        /// Takes the same optional clients as GetOfficesListAsync; it is the only method here whose
        /// list may be null, per its nullable return type.
        /// </summary>
        Task<List<DtoForStudentSection>?> StudentSectionsAsync(IOccupationClient occupationClient = null!, IAddressClient addressClient = null!, ILevelsClient levelsClient = null!, IStudentClassClient classClient = null!, IMonthClient monthClient = null!, IStudentSectionClient sectionClient = null!, IYearClient yearClient = null!, IFiscalYearClient fiscalYearClient = null!, IOfficeClient officeClient = null!, IUserOfficeClient userOfficeClient = null!, IHouseClient houseClient = null!, IReligionClient religionClient = null!, IRelationClient relationClient = null!, IStudentCastClient castClient = null!, INationalityClient nationalityClient = null!, IFreeTypeClient freeTypeClient = null!, IHobbiesClient hobbiesClient = null!, IGroupTypeClient groupTypeClient = null!, IGroupClient groupClient = null!, IDesignationClient designationClient = null!, IShiftClient shiftClient = null!, IDepartmentClient departmentClient = null!, ILocalStorageService localStorageService = null!);

        /// <summary>
        /// Staff setup lists: groups, departments and designations, each fetched by its own call.
        /// </summary>
        Task<List<DtoForScomsStaffGroup>> GetStaffGroupsAsync();
        Task<List<DtoForStaffDepartment>> GetDepartmentsAsync();
        Task<List<DtoForStaffDesignation>> GetDesignationsAsync();

        Task<List<DtoForYear>> GetYearsAsync();
        Task<List<DtoForHouse>> GetHousesAsync();
        Task<List<DtoForReligion>> GetReligionsAsync();
        Task<List<DtoForRelation>> GetRelationsAsync();
        Task<List<DtoForStudentCast>> GetCastesAsync();
        Task<List<DtoForNationality>> GetNationalitiesAsync();
        Task<List<DtoForFreeTypes>> GetFreeTypesAsync();
        Task<List<DtoForHobbies>> GetHobbiesAsync();
        Task<List<DtoForMonth>> GetMonthsAsync();

        /// <summary>
        /// The blood group names for the student form, the descriptions of BloodGroupTypes.
        /// </summary>
        Task<List<string>> GetBloodGroupDescriptionsAsync();

        /// <summary>
        /// The next roll number (TwoFirstInt) and exam roll number (TwoSecondInt) of a class for a Nepali year.
        /// </summary>
        Task<CYRODEX.Shared.Scoms.DtoForRollNo> GetRollNo(short classId, short nepaliYear);
    }
}
