/*
 * String names of entries in browser local storage, grouped as master lists such as provinces or
 * studentClasses, ids such as officeId or studentId, cached organization info, and markers such as
 * lastActiveTime. Code that writes an entry and code that reads it must use the same constant. No
 * two constants may share a value, or they would point at one entry. Changing a value leaves data
 * already stored under the old key out of reach.
 */
using System.Linq;

namespace Allevik.Scoms.Shared.Constants
{
    public static class LocalStorageConstant
    {
        //Masters
        public const string Provinces = "provinces";
        public const string Districts = "districts";
        public const string Municipalities = "municipalities"; 

        public const string BusRoutes = "busRoutes";
        public const string BusRouteStops = "busRouteStops";
        public const string BusStops = "busStops";

        public const string BankInfoes = "bankInfoes";
        public const string FiscalYears = "fiscalYears";
        public const string FreeTypes = "freeTypes";
        public const string GroupTypes = "groupTypes";
        public const string Hobbies = "hobbies";
        public const string Houses = "houses";
        public const string Months = "months";
        public const string Nationalities = "nationalities";
        public const string Occupations = "occupations";
        public const string Offices = "offices";
        public const string Relations = "relations";
        public const string Religions = "religions";
        public const string Shifts = "shifts";
        public const string StudentCasts = "studentCasts";
        public const string StudentClasses = "studentClasses";
        public const string StudentSections = "studentSections";
        public const string Batches = "batches";

        public const string UserOffices = "userOffices"; 
        public const string Years = "years";

        public const string UserYear = "userYear"; 
        public const string OfficeId = "officeId";
        public const string FiscalYearId = "fiscalYearId";
        public const string StudentId = "studentId";
        public const string EmployeeId = "employeeId";

        //Organization Info Cache
        public const string OrgnInfo = "orgnInfo"; 
        public const string OfficeDetails = "officeDetails";
        public const string StaffGroups = "staffGroups";
        public const string Designations =    "designations";
        public const string Departments = "departments";


        public const string ParentId = "parentId";  

        public const string Levels = "levels";  
        public const string ClassId = "classId";  
        public const string SectionId = "sectionId";  
        public const string ExamTypeId = "examTypeId";

        public const string LevelId = "levelId";
        
        public const string GroupTypeId = "groupTypeId";
        public const string StudentActivity = "studentActivity";

        public const string ClientId = "clientId";
        public const string LastActiveTime = "lastActiveTime"; 

        public const string EntryDate="entryDate";

        /// <summary>
        /// These four keys, through CrmContactProfileId, start with a capital letter unlike the
        /// rest; local storage keys are case-sensitive, so keep each spelling exactly.
        /// </summary>
        public const string RefreshedMasterData = "RefreshedMasterData";
        public const string RefreshTenantProfile = "RefreshTenantProfile";

        public const string CrmProfileId = "CrmProfileId"; 
        public const string CrmContactProfileId = "CrmContactProfileId"; 


        public const string VendorId = "vendorId";
        public const string CommitteeId = "committeeId";
        public const string EntityId = "entityId";
        public const string MemberId = "memberId";
        public const string ContactPersonId = "contactPersonId";

        public const string Scale = "scale";
        public const string IsDesignView = "isDesignView";

        //Adding the below two constants from Template process
        public const string AcFromDate = "acFromDate";
        public const string AcToDate = "acToDate";
        public const string Subscription = "subscription";

    }
}
