/*
 * Prepares a student form for a new entry or an edit: it seeds parent and student fields from a
 * passed-in parent or an onboarding record, then starts lookup fetches in parallel and assigns
 * their results once all have finished. Id decides the extra work: zero or below fetches classes,
 * free types, shifts and scholarship types and fills defaults, while above zero fetches the
 * existing student's main record. Any failure is shown as a toast and the spinner flag is cleared
 * either way. For a new entry the view is re-rendered and the first-name box focused last.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Dtos.Auth;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Helper;
using NepDate.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Allevik.Scoms.Students.Components.StudentProfile;

public partial class StudentFormComponent : ComponentBase
{
    private async Task LoadDropDownsForNewAsync()
    {
        try
        {
            ShowSpinner = true;

            //OnboardingStudent will have value when we add new student directly from onboarding admission.
            ParentDetails = Parent ?? new();

            // Without a supplied parent, both mobile numbers start from ParentMobileNo; a supplied
            // Parent keeps its own numbers.
            if (Parent == null)
            {
                ParentDetails.MobileNo = ParentMobileNo;
                ParentDetails.MMobileNo = ParentMobileNo;
            }

            // The student's last name defaults to the parent's; an onboarding record below
            // overwrites it.
            StudentInfoes.LastName = ParentDetails.PLastName;

            // for onboarding edit
            if (OnboardingStudent != null)
            {
                // Onboarding values overwrite the seeded ones: the one family name fills four
                // parent last-name fields and the one contact number fills both mobile numbers.
                StudentInfoes.FirstName = OnboardingStudent?.FirstName;
                StudentInfoes.LastName = OnboardingStudent?.LastName;
                ParentDetails.PFirstName = OnboardingStudent?.FFirstName;
                ParentDetails.MobileNo = OnboardingStudent?.ContactNo;
                ParentDetails.MMobileNo = OnboardingStudent?.ContactNo;
                ParentDetails.PLastName = OnboardingStudent?.FLastName;
                ParentDetails.MLastName = OnboardingStudent?.FLastName;
                ParentDetails.GFLastName = OnboardingStudent?.FLastName;
                ParentDetails.GMLastName = OnboardingStudent?.FLastName;
                StudentInfoes.Dob = OnboardingStudent?.Dob;
                StudentInfoes.Gender = OnboardingStudent?.Gender.ToString();
                StudentDetails.ClassId = (short)OnboardingStudent?.ClassId;
                ParentDetails.ZoneID = (short)OnboardingStudent?.ZoneId;                     // for login purpose
                ParentDetails.DistrictID = (short)OnboardingStudent?.DistrictId;             // for login purpose
                ParentDetails.VdcID = (short)OnboardingStudent?.VdcId;                       // for login purpose
                if (OnboardingStudent != null && !string.IsNullOrWhiteSpace(OnboardingStudent.Address))
                {
                    // Looks up permanent addresses by the onboarding address text, then picks the
                    // entry whose VdcId matches the record's; FirstOrDefault leaves the selection
                    // null when none matches.
                    PermanentAddresses = await AddressClient.GetAddressAsync(OnboardingStudent.Address).ConfigureAwait(false);
                    SelectedPermanentAddress = PermanentAddresses.FirstOrDefault(u => u.VdcId == OnboardingStudent.VdcId);
                }
            }

            // Organisation info is read from local storage under the key "orgnInfo".
            AuthResponse = await LocalStorage.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

            // One description per BloodGroupTypes value, in the enum's declared order.
            BloodGroupDescriptions = Enum.GetValues(typeof(BloodGroupTypes))
                    .Cast<BloodGroupTypes>()
                    .Select(enumValue => enumValue.GetDescription())
                    .ToList();




            // Every started task goes into this list so a single WhenAll awaits them; the typed
            // variables are kept to read each result afterwards.
            var taskList = new List<Task>();

            Task<DtoForOfficeDetail> getOfficeDetailTask = Task.Run(GetOfficeDetailInfo);
            taskList.Add(getOfficeDetailTask);

            Task<List<DtoForHouse>> getHouseTask = Task.Run(GetHouseData);
            taskList.Add(getHouseTask);

            Task<List<DtoForReligion>> getReligionTask = Task.Run(GetReligionData);
            taskList.Add(getReligionTask);

            Task<List<DtoForRelation>> getRelationTask = Task.Run(GetrelationData);
            taskList.Add(getRelationTask);

            Task<List<DtoForOccupation>> getOccupationTask = Task.Run(GetOccupationData);
            taskList.Add(getOccupationTask);

            Task<List<DtoForStudentCast>> getStudentCastTask = Task.Run(GetCasteData);
            taskList.Add(getStudentCastTask);

            Task<List<DtoForNationality>> getNationalityTask = Task.Run(GetNationalityData);
            taskList.Add(getNationalityTask);

            Task<List<DtoForHobbies>> getHobbiesTask = Task.Run(GetHobbiesData);
            taskList.Add(getHobbiesTask);

            Task<short> getCurrentNepaliYearTask = Task.Run(SelectedYear);
            taskList.Add(getCurrentNepaliYearTask);

            // These stay null unless started; only one of the two groups below runs for a given
            // Id, which is why their results are read with ?. later.
            Task<List<DtoForStudentClasses>> getClassesTask = null;
            Task<List<DtoForFreeTypes>> getFreeTypesTask = null;
            Task<List<DtoForShift>> getShiftsTask = null;
            Task<List<DtoForScholarshipType>> getScholarshipTypeTask = null;
            Task<DtoForStudentMain> getStudentInfoTask = null;

            // Id of zero or below means a new student, so the pick lists for class, free type,
            // shift and scholarship are needed.
            if (Id <= 0)
            {
                getClassesTask = Task.Run(GetClassesData);
                taskList.Add(getClassesTask);

                getFreeTypesTask = Task.Run(GetFreeTypesData);
                taskList.Add(getFreeTypesTask);

                getShiftsTask = Task.Run(GetShiftData);
                taskList.Add(getShiftsTask);

                getScholarshipTypeTask = Task.Run(GetScholarshipType);
                taskList.Add(getScholarshipTypeTask);
            }

            // A positive Id means an existing student, whose main record is loaded instead.
            if (Id > 0)
            {
                //load student main detail
                getStudentInfoTask = Task.Run(GetStudentMainInfo);
                taskList.Add(getStudentInfoTask);
            }

            // If any task faults, this await rethrows and the catch below handles it, so none of
            // the results below are assigned.
            await Task.WhenAll(taskList).ConfigureAwait(false);




            // All tasks have completed by now, so reading Result returns at once without blocking.
            OfficeDetail = getOfficeDetailTask.Result;

            //get houses
            Houses = getHouseTask.Result;

            //get Religions
            Religions = getReligionTask.Result;

            //get Relations
            Relations = getRelationTask.Result;

            //get Occupations
            Occupations = getOccupationTask.Result;

            //get StudentCasts
            StudentCasts = getStudentCastTask.Result;

            //get Nationalities
            Nationalities = getNationalityTask.Result;

            //get Hobbies
            Hobbies = getHobbiesTask.Result;

            //get Year
            YearId = getCurrentNepaliYearTask.Result;

            if (Id <= 0)
            {
                //get Class
                var classesResult = getClassesTask?.Result;
                // Drops classes whose name contains "pre nursery" in any case, so "Pre Nursery A"
                // is removed; a null result gives an empty list.
                StudentClasses = classesResult?.Where(s => s.ClassName.Contains("pre nursery", StringComparison.OrdinalIgnoreCase) == false)
                                               .ToList() ?? new List<DtoForStudentClasses>();

                //get Free Types
                FreeTypes = getFreeTypesTask?.Result;

                //get Shift Types
                Shifts = getShiftsTask?.Result;

                //get Scholarship Types
                ScholarshipTypes = getScholarshipTypeTask?.Result;

                // Defaults to the first free type and scholarship type; a null or empty list gives
                // 0.
                StudentDetails.FreeId = (short)(FreeTypes?.FirstOrDefault()?.FreeId ?? default);
                StudentDetails.ScholarshipTypeId = (short)(ScholarshipTypes?.FirstOrDefault()?.Id ?? default);

                //if studentclass have value, then that means we are editing from onboarding module
                //so, also load section and group
                if (StudentDetails.ClassId > 0)
                {
                    // ClassId is only set here from an onboarding record, so its sections and
                    // groups are loaded to match.
                    await LoadSectionsAndGroupsByClassAsync(StudentDetails.ClassId).ConfigureAwait(false);
                }

            }
            else
            {
                //edit values
                StudentInfoes = getStudentInfoTask?.Result ?? new();
            }

            // Runs for edits too, so the first listed nationality replaces any loaded value; an
            // empty list gives 0. DisableType is likewise set to "No".
            StudentInfoes.Nationality = (short)(Nationalities.FirstOrDefault()?.NationalityID ?? 0);
            StudentInfoes.DisableType = DisableTypes.No.ToString();

            // Opened from the profile, the form shows a Save button and starts on the student info
            // tab.
            if (EditStudentFromProfile)
            {
                NextButtonText = "Save";
                ActiveTabId = StudentInfoTabId;
            }




            if (Id <= 0)
            {
                // New students take the first configured entries as defaults, and the registration
                // date is today's date converted to the Nepali calendar.
                StudentDetails.DsBr = ScomsConfig.Dsbr.FirstOrDefault();
                StudentDetails.IsActive = ScomsConfig.StudentStatus.FirstOrDefault();

                //default reg date nepali format
                StudentInfoes.RegDate = DateTime.Now.ToNepaliDate().ToString();
            }
        }
        catch (HttpRequestException ex)
        {
            // HTTP failures go to the shared handler; any other exception shows its message.
            HandleException.HttpRequestException(ex, ToastService, null);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true, null);
        }
        finally
        {
            // Cleared on success and on failure alike.
            ShowSpinner = false;

            if (Id <= 0)
            {
                // InvokeAsync is used because ConfigureAwait(false) may leave this code off the
                // renderer's context; rendering first lets the text box reference be set before
                // focusing it.
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
                if (FirstNameTxtBox is not null)
                    await FirstNameTxtBox.FocusAsync().ConfigureAwait(false);
            }
        }
    }
}
