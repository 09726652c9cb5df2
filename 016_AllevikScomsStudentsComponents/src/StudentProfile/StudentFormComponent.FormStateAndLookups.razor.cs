/*
 * Holds the step-by-step state of the student form and the async helpers that feed it. Page flags,
 * button states, the error list and the student, detail and parent DTOs are the values the markup
 * binds to. The private helpers each wrap one call: master-data lookups, local-storage reads for
 * office details and the user's year, fetching a student by Id, and submitting the onboarding
 * entry. The two Filter overloads narrow addresses by the parent's VdcID and classes by the office
 * type.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.OnBoarding;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Client.Services.Students;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using NepDate;
using Allevik.Scoms.Shared.Interface;
using System.Net.Http;

namespace Allevik.Scoms.Students.Components.StudentProfile
{
    public partial class StudentFormComponent : ComponentBase
    {
        /// <summary>
        /// At start only StudentInfoPage is false and the other three page flags are true, which
        /// sets the first page apart from the rest.
        /// </summary>
        public bool StudentInfoPage { get; set; } = false;
        public bool StudentAcademicInfoPage { get; set; } = true;
        public bool ParentsInfoPage { get; set; } = true;
        public bool ParentAddressPage { get; set; } = true;

        /// <summary>
        /// Matches the first step: there is no earlier step, so Prev starts disabled while Next
        /// starts enabled.
        /// </summary>
        public bool PrevButtonDisabled { get; set; } = true;
        public bool NextButtonDisabled { get; set; } = false;
        /// <summary>
        /// Starts as an empty list, so it can collect several messages at once rather than a single
        /// string.
        /// </summary>
        public List<string> ErrorMessage { get; set; } = [];

        public DtoForStudentMain StudentInfoes { get; set; } = new();
        public DtoForStudentDetail StudentDetails { get; set; } = new();
        public DtoForParent ParentDetails { get; set; } = new();


        public string NextButtonText { get; set; } = "Next";
        public bool BusStopVisibility { get; set; } = true;



        public string ActiveTabId { get; set; } = "studentInfo"; // Default active tab

        public bool InitializedClassDropdown { get; set; } = false; 



        #region Event Handlers
        /// <summary>
        /// The match reads ParentDetails.VdcID at call time, so changing the parent's VDC changes
        /// which addresses pass without rebuilding anything.
        /// </summary>
        private bool Filter(CYRODEX.Shared.Dtos.Address.DtoFoGetAddress x) => x.VdcId == ParentDetails.VdcID;

        #endregion EventHandler

        #region Service

        /// <summary>
        /// Returns whatever was stored under "officeDetails". Because of ConfigureAwait(false),
        /// code after the await may run outside the Blazor renderer context.
        /// </summary>
        private async Task<DtoForOfficeDetail> GetOfficeDetailInfo() => await LocalStorage.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
        private async Task<List<DtoForHouse>> GetHouseData() => await MasterDataService.GetHousesAsync().ConfigureAwait(false);
        private async Task<List<DtoForReligion>> GetReligionData() => await MasterDataService.GetReligionsAsync().ConfigureAwait(false);
        private async Task<List<DtoForRelation>> GetrelationData() => await MasterDataService.GetRelationsAsync().ConfigureAwait(false);
        private async Task<List<DtoForOccupation>> GetOccupationData() => await MasterDataService.GetOccupationsAsync().ConfigureAwait(false);
        private async Task<List<DtoForStudentCast>> GetCasteData() => await MasterDataService.GetCastesAsync().ConfigureAwait(false);
        private async Task<List<DtoForNationality>> GetNationalityData() => await MasterDataService.GetNationalitiesAsync().ConfigureAwait(false);
        private async Task<List<DtoForHobbies>> GetHobbiesData() => await MasterDataService.GetHobbiesAsync().ConfigureAwait(false);
        /// <summary>
        /// Reads the "userYear" local-storage entry as a short.
        /// </summary>
        private async Task<short> SelectedYear() => await LocalStorage.GetItemAsync<short>("userYear").ConfigureAwait(false);
        private async Task<List<DtoForStudentClasses>> GetClassesData() => await MasterDataService.GetClassesAsync().ConfigureAwait(false);
        private async Task<List<DtoForFreeTypes>> GetFreeTypesData() => await MasterDataService.GetFreeTypesAsync().ConfigureAwait(false);
        /// <summary>
        /// Relies on OfficeDetail being assigned before it runs, since it reads OfficeDetail.TypeId
        /// and casts it to int for the comparison.
        /// </summary>
        private bool Filter(DtoForStudentClasses item) => item.TypeId == (int)OfficeDetail.TypeId;
        private async Task<List<DtoForShift>> GetShiftData() => await MasterDataService.GetShiftsAsync().ConfigureAwait(false);
        private async Task<List<DtoForScholarshipType>> GetScholarshipType() => await ScholarshipTypeClient
            .GetScholarshipsAsync().ConfigureAwait(false);
        /// <summary>
        /// Loads the record for the component's current Id.
        /// </summary>
        private async Task<DtoForStudentMain> GetStudentMainInfo() => await StudentInfoesClient.GetStudentMainInfoAsync(Id).ConfigureAwait(false);
        /// <summary>
        /// Sends OnboardingStudent through UpdateEntranceFormAsync and hands back the server's
        /// Response unchanged.
        /// </summary>
        private async Task<CYRODEX.Shared.Dtos.Response.Response> AddStudentEntry() => await StudentOnBoardingClient.UpdateEntranceFormAsync(OnboardingStudent).ConfigureAwait(false);
        #endregion service
    }
}
