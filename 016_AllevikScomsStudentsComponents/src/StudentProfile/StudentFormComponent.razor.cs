/*
 * Drives a tabbed student registration and edit form. OnInitializedAsync loads the office context
 * and the lookup lists in parallel. When Id is positive it then fetches the student's info,
 * details, scholarship and parent records; otherwise it prepares a blank form. NextAsync and Prev
 * move ActiveTabId through student info, academic info, parents info and parents address, and a
 * tab's validator must pass before the form leaves it. The validators share the ErrorMessage list,
 * stop at the first failure and focus the failing control. Once the button reads Save, SaveAsync
 * either updates the student and parent records in parallel or inserts one bundled registration,
 * and GoBack then closes the host dialog or navigates away.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.OnBoarding;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Address;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.StudentEntrance;
using CYRODEX.Shared.Validation;
using NepDate;
using NepDate.Extensions;
using Allevik.Scoms.Shared.Components.AutoComplete;
using Allevik.Scoms.Shared.Components.Calendar;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.MaskTextBox;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Students.Components.StudentProfile;

/// <summary>
/// Represents a component for student registration and admissions process.
/// </summary>
/// <remarks>
/// The <c>StudentFormComponent</c> is responsible for managing the student registration process and providing
/// components for functional use.Some key features include student info,academic details , parents details of student.
/// </remarks>
public partial class StudentFormComponent : ComponentBase
{
    /// <summary>
    /// ActiveTabId holds one of these four ids, and the forward order is student info, academic
    /// info, parents info, parents address. When Id is positive, NextAsync jumps from student info
    /// straight to parents info and Prev returns from parents info to student info, so the academic
    /// tab is not reached by these buttons while editing.
    /// </summary>
    private const string StudentInfoTabId = "studentInfo";
    private const string StudentAcademicInfoTabId = "studentAcademicInfo";
    private const string ParentsInfoTabId = "parentsInfo";
    private const string ParentsAddressTabId = "parentsAddressInfo";

    /// <summary>
    /// The clients fetch lookup data and student records. LocalStorage holds the StudentProfile
    /// flag, which is written when an edit starts outside the profile and removed after a
    /// successful update. ContainerService supplies the office context and is told about updated
    /// students. ToastService reports validation and save results.
    /// </summary>
    [Inject] public IMasterDataService MasterDataService { get; set; } = default!;
    [Inject] public IAddressClient AddressClient { get; set; } = default!;
    [Inject] public IScholarshipTypeClient ScholarshipTypeClient { get; set; } = default!;
    [Inject] public ILocalStorageService LocalStorage { get; set; } = default!;
    [Inject] public IStudentInfoesClient StudentInfoesClient { get; set; } = default!;
    [Inject] public CYRODEX.UI.Components.Interface.IToastService ToastService { get; set; } = default!;
    [Inject] public NavigationManager NavigationManager { get; set; } = default!;
    [Inject] public StateContainerService ContainerService { get; set; } = default!;
    [Inject] public IStudentSectionClient StudentSectionClient { get; set; } = default!;
    [Inject] public IStudentOnBoardingClient StudentOnBoardingClient { get; set; } = default!;

    /// <summary>
    /// Decides only whether the StudentProfile flag is written when an existing student is loaded.
    /// </summary>
    [Parameter] public bool EditStudentFromProfile { get; set; } = false;
    /// <summary>
    /// A positive Id loads that student for editing and makes SaveAsync update. Zero or less starts
    /// a new registration and makes SaveAsync insert. Several change handlers also test Id so that
    /// values are mirrored between fields only for new registrations.
    /// </summary>
    [Parameter] public int Id { get; set; }
    [Parameter] public string DialogTitle { get; set; }
    /// <summary>
    /// GoBack raises DialogClose with true after a successful save, and HandleDialogSubmitAsync
    /// raises it with false. When no delegate is bound, GoBack navigates instead.
    /// </summary>
    [Parameter] public EventCallback<bool> DialogClose { get; set; }
    /// <summary>
    /// A non-null Parent turns the button to Save right after the student tab. It also skips the
    /// parent email and same-address prefill at startup and stops address, ward and tole choices
    /// from being mirrored into the temporary fields.
    /// </summary>
    [Parameter] public DtoForParent? Parent { get; set; }
    /// <summary>
    /// When given, this is written into ParentDetails.MobileNo at startup. In the edit path the
    /// loaded parent record later replaces ParentDetails as a whole.
    /// </summary>
    [Parameter] public string? ParentMobileNo { get; set; }
    /// <summary>
    /// SubMenuId and ApplicationUrl are passed unchanged into the insert request of a new
    /// registration.
    /// </summary>
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string? ApplicationUrl { get; set; }
    [Parameter] public string? MenuUrl { get; set; }
    /// <summary>
    /// When set, OnboardingStudent supplies the fallback onboarding identity for an update and the
    /// OnBoardingId of an insert. After a successful insert it is passed to UpdateIsApprovedAsync.
    /// </summary>
    [Parameter] public DtoForStudentEntranceForm OnboardingStudent { get; set; } = default!;

    /// <summary>
    /// Holds only the group types whose ClassID matches the class last passed to
    /// LoadSectionsAndGroupsByClassAsync. It becomes null if the group request returns null.
    /// </summary>
    public List<DtoForGroupType> GroupTypes { get; set; } = [];
    /// <summary>
    /// OnInitializedAsync fills each of these lists only when its own request completes
    /// successfully. A failed load leaves that list at its prior value while the other lists still
    /// fill.
    /// </summary>
    public List<DtoForNationality> Nationalities { get; set; } = [];
    public List<DtoForStudentCast> StudentCasts { get; set; } = [];
    public List<DtoForReligion> Religions { get; set; } = [];
    public List<DtoForOccupation> Occupations { get; set; } = [];
    public List<DtoForRelation> Relations { get; set; } = [];
    public List<DtoForHobbies> Hobbies { get; set; } = [];
    public List<DtoForFreeTypes> FreeTypes { get; set; } = [];
    public List<DtoForStudentClasses> StudentClasses { get; set; } = [];
    public List<DtoForHouse> Houses { get; set; } = [];
    public List<DtoForShift> Shifts { get; set; } = [];
    public List<DtoForScholarshipType> ScholarshipTypes { get; set; } = [];
    /// <summary>
    /// Supplies the bus fee and BusStopId of a new registration. The fee is charged only for a Day
    /// Scholar and only when a stop is set.
    /// </summary>
    public DtoForBusRouteStop BusRouteStop { get; set; } = default!;
    /// <summary>
    /// ShiftSections holds the shift and section pairs for the chosen class. ShiftSection is the
    /// selected pair, reset to the first pair whenever a class loads. A null selection fails
    /// academic validation.
    /// </summary>
    public List<DtoForShiftSection> ShiftSections { get; set; } = [];
    public DtoForShiftSection ShiftSection { get; set; } = default!;
    public List<string> BloodGroupDescriptions { get; set; } = [];
    /// <summary>
    /// Set together with AuthResponse and YearId from the state container at startup.
    /// </summary>
    public DtoForOfficeDetail? OfficeDetail { get; set; } = default!;

    /// <summary>
    /// Raised at the start of loading and saving and cleared in their finally blocks, so it also
    /// falls when a request throws.
    /// </summary>
    public bool ShowSpinner { get; set; } = false;
    /// <summary>
    /// Taken from the office context. When it equals 4, the district entries are flagged for
    /// numbering and hyphens are stripped from the address text and generated numbers sent on save.
    /// </summary>
    public short YearId { get; set; }

    /// <summary>
    /// Component references used for focus. Each validator focuses the control whose field failed,
    /// and NextAsync focuses the first control of some of the tabs it opens.
    /// </summary>
    public ScomsTextBox? FirstNameTxtBox { get; set; }
    public ScomsTextBox? LastNameTxtBox { get; set; }
    public ScomsDropdownList<string, string>? GenderDrpdown { get; set; }
    public ScomsDropdownList<short, string>? ScholarshipDrpdown { get; set; }
    public ScomsMaskTextBox? StudentPhNoTxtBox { get; set; }
    public DatePickerComponent? DobDatePicker { get; set; }
    public ScomsDropdownList<short, DtoForStudentClasses>? ClassDrpdown { get; set; }
    public ScomsDropdownList<DtoForShiftSection, DtoForShiftSection>? ShiftSectionDrpdown { get; set; }
    public ScomsDropdownList<short, DtoForGroupType>? GroupTypeDrpdown { get; set; }
    public ScomsDropdownList<string, string>? DsbrDrpdown { get; set; }
    public ScomsTextBox? FatherFirstNameTxtBox { get; set; }
    public ScomsTextBox? FatherLastNameTxtBox { get; set; }
    public ScomsMaskTextBox? FatherMobileNoTxtBox { get; set; }
    public ScomsMaskTextBox? MotherMobileNoTxtBox { get; set; }
    public ScomsDropdownList<short, DtoForOccupation>? OccupationDrpdown { get; set; }
    public ScomsAutoComplete<DtoFoGetAddress, DtoFoGetAddress>? PermanentAddressDropdown { get; set; }
    public ScomsTextBox? MotherFirstNameTxtBox { get; set; }
    public ScomsTextBox? MotherLastNameTxtBox { get; set; }
    public ScomsTextBox? EmailTxtBox { get; set; }
    /// <summary>
    /// These lists back the two address pickers. After OnPermanentAddressChanged assigns one to the
    /// other they hold the same list, and in the edit path PermanentAddresses is replaced by the
    /// parent's districts.
    /// </summary>
    public List<DtoFoGetAddress> TemporaryAddresses { get; set; } = [];
    public List<DtoFoGetAddress> PermanentAddresses { get; set; } = [];
    /// <summary>
    /// SaveAsync sends each selection's GeneratedNumber as the address detail. The permanent
    /// selection's zone, district and VDC ids are also copied into ParentDetails.
    /// </summary>
    public DtoFoGetAddress? SelectedTemporaryAddress { get; set; }
    public DtoFoGetAddress? SelectedPermanentAddress { get; set; }
    /// <summary>
    /// Display text of the pickers, built in the edit path as Address-Number, SubLocation,
    /// Location. SaveAsync sends these as FullAddress and TFullAddress.
    /// </summary>
    public string? PermanentAddressValue { get; set; }
    public string? TemporaryAddressValue { get; set; }
    /// <summary>
    /// Supplies the OfficeId for a new registration; a null response falls back to 0.
    /// </summary>
    public DtosForOrgnAuthResponse AuthResponse { get; set; } = default!;
    public DtoForStudentMain? StudentInfo { get; set; }
    /// <summary>
    /// Read from the loaded student when editing. When a new Others scholarship is submitted, it is
    /// replaced by the id the server returns.
    /// </summary>
    public short ScholarshipTypeId { get; set; }
    /// <summary>
    /// Taken from the loaded student record. On update SaveAsync uses it only when it is non-zero;
    /// otherwise it falls back to the onboarding registration number, then to 0.
    /// </summary>
    public int OnBoardingIdentityId { get; set; }
    /// <summary>
    /// True when the student's scholarship type is named exactly Others. SaveAsync then first
    /// submits ScholarshipInput as a new type.
    /// </summary>
    public bool OtherScholarship { get; set; }
    public string? ScholarshipInput { get; set; }
    /// <summary>
    /// Set at startup for a new registration without a Parent when the permanent and temporary ward
    /// numbers match and the villages also match.
    /// </summary>
    public bool TExSame { get; set; }
    /// <summary>
    /// When roll numbers may not be edited, the edit path of OnInitializedAsync sets this from the
    /// office configuration according to the student's class band.
    /// </summary>
    public bool IsStudentRollNoDisabled { get; set; }

    /// <summary>
    /// OnInitializedAsync calls this before any request starts.
    /// </summary>
    private void AttributeShowSpinner() => ShowSpinner = true;

    /// <summary>
    /// Re-applies the current SelectedPermanentAddress through OnPermanentAddressChanged, so
    /// ParentDetails picks up its zone, district and VDC ids again.
    /// </summary>
    private void PermanentAddressChanged() => OnPermanentAddressChanged(SelectedPermanentAddress);

    /// <summary>
    /// Initializes the component asynchronously.
    /// </summary>
    /// <returns>A task representing the initialization operation.</returns>
    protected override async Task OnInitializedAsync()
    {
        // HTTP failures go to the shared handler and other exceptions to a toast. The finally
        // block lowers the spinner and, on the student tab, renders and focuses the first name.
        // This also happens after the early return of the edit path.
        try
        {
            // The spinner comes first, then the office context. AuthResponse, YearId and
            // OfficeDetail arrive as one tuple, and its fourth element is discarded. YearId must
            // be known before the edit path builds the district entries.
            AttributeShowSpinner();
            (AuthResponse, YearId, OfficeDetail, _) = await ContainerService.ReloadOfficeParameter()
                .ConfigureAwait(false);
            // All lookups start together. ContinueWith runs whether or not its request failed, and
            // its own task faults only if the continuation throws. A failed request therefore
            // leaves its list unchanged, and WhenAll still completes without reaching the catch
            // blocks.
            await Task.WhenAll
            (
                AddressClient.GetAddressAsync().ContinueWith(task =>
                {
                    // Result is read only after a successful completion, because reading it on a
                    // faulted task would throw.
                    if (task.IsCompletedSuccessfully)
                        PermanentAddresses = task.Result;
                }),
                MasterDataService.GetShiftsAsync().ContinueWith(task =>
                {
                    if (task.IsCompletedSuccessfully)
                        Shifts = task.Result;
                }),
                ScholarshipTypeClient.GetScholarshipsAsync().ContinueWith(task =>
                {
                    if (task.IsCompletedSuccessfully)
                        ScholarshipTypes = task.Result;
                }),
                MasterDataService.GetFreeTypesAsync().ContinueWith(task =>
                {
                    if (task.IsCompletedSuccessfully)
                        FreeTypes = task.Result;
                }),
                MasterDataService.GetClassesAsync().ContinueWith(task =>
                {
                    if (task.IsCompletedSuccessfully)
                        StudentClasses = task.Result;
                }),
                MasterDataService.GetHousesAsync().ContinueWith(task =>
                {
                    if (task.IsCompletedSuccessfully)
                        Houses = task.Result;
                }),
                MasterDataService.GetNationalitiesAsync().ContinueWith(task =>
                {
                    if (task.IsCompletedSuccessfully)
                        Nationalities = task.Result;
                }),
                MasterDataService.GetCastesAsync().ContinueWith(task =>
                {
                    if (task.IsCompletedSuccessfully)
                        StudentCasts = task.Result;
                }),
                MasterDataService.GetReligionsAsync().ContinueWith(task =>
                {
                    if (task.IsCompletedSuccessfully)
                        Religions = task.Result;
                }),
                MasterDataService.GetOccupationsAsync().ContinueWith(task =>
                {
                    if (task.IsCompletedSuccessfully)
                        Occupations = task.Result;
                }),
                MasterDataService.GetRelationsAsync().ContinueWith(task =>
                {
                    if (task.IsCompletedSuccessfully)
                        Relations = task.Result;
                }),
                MasterDataService.GetHobbiesAsync().ContinueWith(task =>
                {
                    if (task.IsCompletedSuccessfully)
                        Hobbies = task.Result;
                }),
                MasterDataService.GetBloodGroupDescriptionsAsync().ContinueWith(task =>
                {
                    if (task.IsCompletedSuccessfully)
                        BloodGroupDescriptions = task.Result;
                })
            );
            if (ParentMobileNo is not null)
                ParentDetails.MobileNo = ParentMobileNo;
            // Shows the first loaded address text as the initial permanent address. The value is
            // null when the list is empty or null.
            PermanentAddressValue = PermanentAddresses?.Select(x => x.Address).FirstOrDefault();

            // Edit path. It starts on the student tab with Prev disabled and Next enabled, and
            // sets the three page flags that NextAsync clears before opening each later tab.
            if (Id > 0)
            {
                // The StudentProfile flag is written only when the edit did not start from the
                // profile; a successful update in SaveAsync removes it.
                if (EditStudentFromProfile == false)
                    LocalStorage.SetItemAsStringAsync("StudentProfile", "EditStudent");
                ActiveTabId = StudentInfoTabId;
                PrevButtonDisabled = true;
                NextButtonDisabled = false;
                StudentAcademicInfoPage = true;
                ParentsInfoPage = true;
                ParentAddressPage = true;
                // The four records are fetched in parallel, and each continuation writes its own
                // fields only on success.
                await Task.WhenAll
                (
                    StudentInfoesClient.GetStudentInfoAsync(Id).ContinueWith(task =>
                    {
                        if (task.IsCompletedSuccessfully)
                        {
                            StudentInfo = task.Result;
                            StudentInfoes = task.Result;
                            // The box holds the e-mail the save sends as Email.
                            StudentInfoes.EmailAddress ??= task.Result.Email;
                            // Kept for the update request that SaveAsync builds.
                            ScholarshipTypeId = task.Result.ScholarshipTypeId;
                            OnBoardingIdentityId = task.Result.OnBoardingIdentityId;
                        }
                    }),
                    StudentInfoesClient.GetStudentDetailAsync(Id).ContinueWith(task =>
                    {
                        if (task.IsCompletedSuccessfully)
                        {
                            StudentDetails = task.Result;
                            // True for any DsBr other than Boarder. DsbrChanged then repeats this
                            // and zeroes BusRouteId for a boarder.
                            BusStopVisibility = (StudentDetails.DsBr == "Boarder" ? 0 : 1) != 0;
                            DsbrChanged(StudentDetails.DsBr);
                            // When roll numbers may not be edited, the lock follows the class
                            // band. Classes 1 to 2 use LnrAsPerYear, 3 to 10 use EnrAsPerYear and
                            // 11 to 12 use PlusTwoAsPerYear; ClassId 7, for example, takes
                            // EnrAsPerYear. Any other class leaves the current value.
                            if (!OfficeConfigurationHelper.ShowEditRollNo)
                            {
                                if (StudentDetails.ClassId >= 1 && StudentDetails.ClassId <= 2)
                                    IsStudentRollNoDisabled = OfficeConfigurationHelper.LnrAsPerYear;
                                else if (StudentDetails.ClassId >= 3 && StudentDetails.ClassId <= 10)
                                    IsStudentRollNoDisabled = OfficeConfigurationHelper.EnrAsPerYear;
                                else if (StudentDetails.ClassId >= 11 && StudentDetails.ClassId <= 12)
                                    IsStudentRollNoDisabled = OfficeConfigurationHelper.PlusTwoAsPerYear;
                            }

                            // Loads the shift sections and groups of the stored class, which also
                            // preselects the first of each.
                            LoadSectionsAndGroupsByClassAsync(StudentDetails.ClassId);
                        }
                    }),
                    ScholarshipTypeClient.GetScholarshipAsync(ScholarshipTypeId).ContinueWith(task =>
                    {
                        // A null result gives false, as does any type name other than Others.
                        if (task.IsCompletedSuccessfully)
                            OtherScholarship = task.Result?.ScholarshipType == "Others";
                    }),
                    StudentInfoesClient.GetStudentParentDetailAsync(Id).ContinueWith(task =>
                    {
                        if (task.IsCompletedSuccessfully)
                        {
                            ParentDetails = task.Result;
                            // The full loaded address list is moved to TemporaryAddresses before
                            // PermanentAddresses is replaced, and the zone queries below read that
                            // saved list. Reversing these steps would make them search the
                            // district list instead.
                            TemporaryAddresses = PermanentAddresses;
                            // Becomes one entry per district in the parent record, flagged for
                            // numbering when YearId is 4. It is null when District is null.
                            PermanentAddresses = task.Result.District
                                ?.Select(x => new DtoFoGetAddress
                                {
                                    Address = x.DistrictName,
                                    DistrictId = x.Id,
                                    Numbering = YearId == 4 ? true : false,
                                }).ToList();

                            // Pairs each zone of the parent's permanent address with every saved
                            // address in that zone and yields the matching addresses. The next
                            // query does the same for the temporary zones in TZone.
                            var parentPermanentAddress =
                                from zone in ParentDetails.Zone
                                from tempAddresses in TemporaryAddresses
                                where zone.Id == tempAddresses.ZoneId
                                select tempAddresses;
                            var parentTemporaryAddress =
                                from zone in ParentDetails.TZone
                                from tempAddresses in TemporaryAddresses
                                where zone.Id == tempAddresses.ZoneId
                                select tempAddresses;

                            // Keeps the previously selected entry if it is among the matches,
                            // otherwise takes the first match. The result is null when no zone
                            // matches.
                            SelectedPermanentAddress = parentPermanentAddress.FirstOrDefault(x => x.Id == SelectedPermanentAddress?.Id)
                                ?? parentPermanentAddress.FirstOrDefault();
                            SelectedTemporaryAddress = parentTemporaryAddress.FirstOrDefault(x => x.Id == SelectedTemporaryAddress?.Id)
                                ?? parentTemporaryAddress.FirstOrDefault();

                            // For Address A, Number 5, SubLocation S and Location L this reads
                            // "A-5, S, L". With no selection only the separators remain.
                            PermanentAddressValue = $"{SelectedPermanentAddress?.Address}-{SelectedPermanentAddress?.Number}," +
                                $" {SelectedPermanentAddress?.SubLocation}, {SelectedPermanentAddress?.Location}";
                            TemporaryAddressValue = $"{SelectedTemporaryAddress?.Address}-{SelectedTemporaryAddress?.Number}," +
                            $" {SelectedTemporaryAddress?.SubLocation}, {SelectedTemporaryAddress?.Location}";
                        }
                    })
                );
                // Edit setup ends here; the finally block below still runs.
                return;
            }
            // New-registration path: dropdown data for a blank form is loaded before the parent
            // defaults below.
            await LoadDropDownsForNewAsync().ConfigureAwait(false);

            // Without a Parent parameter, the parent email starts from the student details email.
            // TExSame records whether the permanent and temporary ward and village already match.
            if (Parent == null)
            {
                ParentDetails.Email = StudentDetails.Email;
                TExSame = (ParentDetails.PWardNo == ParentDetails.TWardNo)
                    && (ParentDetails.PVillage == ParentDetails.TVillage);
            }

            // When a student record is already held, it becomes the form model and its address
            // text fills the permanent picker. The current permanent selection is then re-applied,
            // and the student starts as a Day Scholar with the bus stop hidden. A student email
            // also replaces the parent email.
            if (StudentInfo != null)
            {
                StudentInfoes = StudentInfo;
                PermanentAddressValue = $"{StudentInfo.Address}-{StudentInfo.HouseNumber}, {StudentInfo.SubLocation}, {StudentInfo.Location}";
                PermanentAddressChanged();
                BusStopVisibility = false;
                StudentDetails.DsBr = "Day Scholar";
                if (StudentInfoes.EmailAddress is not null)
                    ParentDetails.Email = StudentInfoes.EmailAddress;
            }
            ShowSpinner = false;
        }
        catch (HttpRequestException exception)
        {
            // The shared handler receives the toast service so it can report the HTTP failure.
            Shared.Helper.HandleException.HttpRequestException(exception, ToastService);
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
        }
        finally
        {
            ShowSpinner = false;
            // The form is rendered before the first name box is focused, and focus is attempted
            // only when its reference is set. This runs after both paths and after a caught error.
            if (ActiveTabId == StudentInfoTabId)
            {
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
                if (FirstNameTxtBox is not null)
                    await FirstNameTxtBox.FocusAsync().ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Handles the change event for the Dsbr dropdown.
    /// </summary>
    /// <param name="value">The selected value in the Dsbr dropdown.</param>
    private void DsbrChanged(string value)
    {
        // Stores the choice and shows the bus stop for anything but Boarder. For a boarder
        // BusRouteId becomes 0; otherwise it is kept, so a Day Scholar on route 3 keeps 3 while a
        // Boarder on route 3 gets 0.
        StudentDetails.DsBr = value;
        BusStopVisibility = (StudentDetails.DsBr == "Boarder" ? 0 : 1) != 0;
        StudentDetails.BusRouteId = StudentDetails.DsBr == "Boarder" ? (short)0 : StudentDetails.BusRouteId;
    }

    /// <summary>
    /// Asynchronously loads sections and groups based on the selected class.
    /// </summary>
    /// <param name="classId">The ID of the selected class.</param>
    private async Task LoadSectionsAndGroupsByClassAsync(short classId)
    {
        try
        {
            // The class is stored first, so it holds even if the requests below fail.
            StudentDetails.ClassId = classId;
            // After a load has completed once, choosing another class clears the section, group
            // and shift so that values from the old class cannot remain.
            if (InitializedClassDropdown)
            {
                StudentDetails.SectionId = 0;
                StudentDetails.GroupId = 0;
                StudentDetails.ShiftId = 0;
                ShiftSection = null;
            }
            // Shift sections are fetched for this class. All group types are fetched and filtered
            // to this class, so for class 11 only types with ClassID 11 stay.
            ShiftSections = await StudentSectionClient.ShiftSectionAsync(classId).ConfigureAwait(false);
            var groupTypes = await MasterDataService.GetGroupTypesAsync().ConfigureAwait(false);
            GroupTypes = groupTypes?.Where(x => x.ClassID == classId).ToList();
            // Preselects the first group and the first shift section. GroupId falls to 0 when the
            // class has no group, and academic validation then rejects it.
            StudentDetails.GroupId = GroupTypes?.FirstOrDefault()?.GroupID ?? 0;
            ShiftSection = ShiftSections?.FirstOrDefault();
            // The form renders before focusing, so the dropdown shows the new options. Focus moves
            // only when the academic tab is open.
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);

            if (ActiveTabId == StudentAcademicInfoTabId)
            {
                await ShiftSectionDrpdown.FocusAsync().ConfigureAwait(false);
            }
            // Set only when the load finishes without an exception. From then on, every class
            // change clears the old choices first.
            InitializedClassDropdown = true;
        }
        catch (HttpRequestException ex)
        {
            Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Handles the change event for the WardNo dropdown.
    /// </summary>
    /// <param name="wardNo">The selected value in the WardNo dropdown.</param>
    private void WardNoChanged(short wardNo)
    {
        // Stores the permanent ward. For a new registration without a Parent, it is also copied
        // into the temporary ward while that is still 0, so the first choice seeds it and later
        // choices do not overwrite a set value.
        ParentDetails.WardNo = wardNo;
        if (Id == 0 && Parent == null && ParentDetails.TWardNo == 0)
            ParentDetails.TWardNo = wardNo;
    }

    /// <summary>
    /// Handles the Tole changed event.
    /// </summary>
    /// <param name="tole">The new value of the Tole.</param>
    private void ToleChanged(string tole)
    {
        // Only the temporary tole is written here, and only for a new registration without a
        // Parent while TVillage is blank.
        if (Id == 0 && Parent == null && string.IsNullOrWhiteSpace(ParentDetails.TVillage))
            ParentDetails.TVillage = tole;
    }

    /// <summary>
    /// Navigates to the previous tab based on the current active tab.
    /// </summary>
    private void Prev()
    {
        // Prev goes from the address tab to parents info, and from parents info to academic info
        // only for a new registration. Every other case, including parents info while editing,
        // returns to student info and disables Prev.
        switch (ActiveTabId)
        {
            case ParentsAddressTabId:
                ActiveTabId = ParentsInfoTabId;
                return;

            case ParentsInfoTabId when Id <= 0:
                ActiveTabId = StudentAcademicInfoTabId;
                return;

            default:
                ActiveTabId = StudentInfoTabId;
                PrevButtonDisabled = true;
                NextButtonDisabled = false;
                return;
        }
    }

    /// <summary>
    /// Moves to the next step in the process asynchronously.
    /// </summary>
    private async Task NextAsync()
    {
        // Once the button reads Save, the tabs are validated again before saving. Edits check only
        // personal details. New registrations then check parents, academic details and address in
        // that order and stop at the first failure.
        if (NextButtonText == "Save")
        {
            ErrorMessage = await StudentPersonalDetailsValidationAsync().ConfigureAwait(false);
            if (ErrorMessage.Any())
            {
                // Only the first message is shown, and each validator adds at most one.
                ToastService.ShowError(ErrorMessage.FirstOrDefault());
                return;
            }
            if (Id > 0)
            {
                await SaveAsync().ConfigureAwait(false);
                return;
            }
            ErrorMessage = await ParentDetailsValidationAsync().ConfigureAwait(false);
            if (ErrorMessage.Any())
            {
                ToastService.ShowError(ErrorMessage.FirstOrDefault());
                return;
            }
            ErrorMessage = await StudentAcademicDetailsValidationAsync().ConfigureAwait(false);
            if (ErrorMessage.Any())
            {
                ToastService.ShowError(ErrorMessage.FirstOrDefault());
                return;
            }
            ErrorMessage = await ParentAddressValidationAsync().ConfigureAwait(false);
            if (ErrorMessage.Any())
            {
                ToastService.ShowError(ErrorMessage.FirstOrDefault());
                return;
            }

            await SaveAsync().ConfigureAwait(false);
            return;
        }

        // Otherwise the current tab is validated and the next one opened.
        switch (ActiveTabId)
        {
            case StudentInfoTabId:
                ErrorMessage = await StudentPersonalDetailsValidationAsync().ConfigureAwait(false);
                if (ErrorMessage.Any())
                {
                    ToastService.ShowError(ErrorMessage.FirstOrDefault());
                    return;
                }
                // Editing goes straight to parents info. New registrations go to academic info and
                // focus the class dropdown.
                if (Id > 0)
                {
                    ParentsInfoPage = false;
                    // The page flag is cleared and a 10 ms pause is taken before the tab switches.
                    await Task.Delay(10);
                    ActiveTabId = ParentsInfoTabId;
                }
                else
                {
                    StudentAcademicInfoPage = false;
                    await Task.Delay(10);
                    ActiveTabId = StudentAcademicInfoTabId;
                    InvokeAsync(StateHasChanged);
                    await ClassDrpdown.FocusAsync().ConfigureAwait(false);
                }
                // With a Parent supplied, the next press saves instead of moving on.
                if (Parent != null)
                {
                    NextButtonText = "Save";
                }
                break;

            case StudentAcademicInfoTabId:
                ErrorMessage = await StudentAcademicDetailsValidationAsync().ConfigureAwait(false);
                if (ErrorMessage.Any())
                {
                    ToastService.ShowError(ErrorMessage.FirstOrDefault());
                    return;
                }
                // Academic details passed, so the parents tab opens.
                ParentsInfoPage = false;
                await Task.Delay(10);
                ActiveTabId = ParentsInfoTabId;
                // The father's first name is focused only for new registrations.
                if (Id <= 0)
                {
                    InvokeAsync(StateHasChanged);
                    await FatherFirstNameTxtBox.FocusAsync().ConfigureAwait(false);
                }
                break;

            default:
                // Parents info, and any tab not matched above, lands here. The parents are
                // validated, the address tab opens and the button turns to Save.
                ErrorMessage = await ParentDetailsValidationAsync().ConfigureAwait(false);
                if (ErrorMessage.Any())
                {
                    ToastService.ShowError(ErrorMessage.FirstOrDefault());
                    return;
                }
                ParentAddressPage = false;
                await Task.Delay(10);
                ActiveTabId = ParentsAddressTabId;
                if (Id <= 0)
                {
                    InvokeAsync(StateHasChanged);
                    await PermanentAddressDropdown.FocusAsync().ConfigureAwait(false);
                }
                NextButtonText = "Save";
                break;
        }

        // Reached only when the step succeeded. Every validation failure returns earlier and
        // leaves Prev as it was.
        PrevButtonDisabled = false;
    }

    /// <summary>
    /// Saves the student information asynchronously.
    /// </summary>
    private async Task SaveAsync()
    {
        try
        {
            ShowSpinner = true;
            // An Others scholarship is created first so that its server id can be used. The
            // proposed id is one more than the loaded count, so 4 types give 5, or 1 when no list
            // is held; the id the server returns is what is kept.
            if (OtherScholarship)
            {
                var id = (await ScholarshipTypeClient.SubmitScholarshipAsync(new DtoForScholarshipType
                {
                    Id = (short)(ScholarshipTypes?.Count() + 1 ?? 1),
                    ScholarshipType = ScholarshipInput
                }).ConfigureAwait(false)).Id;
                ScholarshipTypeId = (short)id;
            }

            // Address details come from GeneratedNumber. When YearId is 4 hyphens are removed, so
            // 12-34 becomes 1234.
            var address = YearId == 4 
                ? SelectedPermanentAddress?.GeneratedNumber?.Replace("-", "")
                : SelectedPermanentAddress?.GeneratedNumber;
            var tAddress = YearId == 4
                ? SelectedTemporaryAddress?.GeneratedNumber?.Replace("-", "")
                : SelectedTemporaryAddress?.GeneratedNumber;

            // Update path: the student and parent records are sent in parallel.
            if (Id > 0)
            {
                var responses = await Task.WhenAll
                (
                    StudentInfoesClient.UpdateAsync(new DtoForStudentInfoes
                    {
                        StudentId = Id,
                        OnBoardingIdentityId = OnBoardingIdentityId != 0 ? OnBoardingIdentityId : OnboardingStudent?.RegistrationNumber ?? 0,
                        FirstName = StudentInfoes.FirstName,
                        LastName = StudentInfoes.LastName,
                        Dob = StudentInfoes.Dob,
                        DobRoman = StudentInfoes.Dob?.ConvertNepaliDateToRoman(),
                        Gender = StudentInfoes.Gender,
                        CastId = StudentInfoes.CastID,
                        NationalityCountryId = StudentInfoes.NationalityCountryId,
                        ReligionId = StudentInfoes.ReligionID,
                        FreeId = StudentDetails.FreeId,
                        ScholarshipTypeId = ScholarshipTypeId,
                        BloodGroup = StudentInfoes.BloodGroup,
                        PappId = StudentInfoes.PappId,
                        GappId = StudentInfoes.GappId,
                        Email = StudentInfoes.EmailAddress,
                        PhoneNo = StudentInfoes.PhoneNo,
                        Image = StudentInfoes.Image,
                    }),

                    StudentInfoesClient.UpdateParentAsync(new DtoForParent
                    {
                        StudentId = Id,
                        // Parent Address
                        FullAddress = YearId == 4 ? PermanentAddressValue?.Replace("-", "") : PermanentAddressValue,
                        StudentAddressDetails = address,
                        ZoneID = ParentDetails.ZoneID,
                        DistrictID = ParentDetails.DistrictID,
                        VdcID = ParentDetails.VdcID,
                        WardNo = ParentDetails.WardNo,
                        Village = ParentDetails.Village,
                        TFullAddress = YearId == 4 ? TemporaryAddressValue?.Replace("-", "") : TemporaryAddressValue,
                        TStudentAddressDetail  = tAddress,
                        TZoneID = ParentDetails.TZoneID,
                        TDistrictID = ParentDetails.TDistrictID,
                        TVdcID = ParentDetails.TVdcID,
                        TWardNo = ParentDetails.TWardNo,
                        TVillage = ParentDetails.TVillage,
                        Email = ParentDetails.Email,
                        // Father Details
                        PFirstName = ParentDetails.PFirstName,
                        PLastName = ParentDetails.PLastName,
                        PDob = ParentDetails.PDob,
                        POccupationID = ParentDetails.POccupationID,
                        OccupationName = ParentDetails.OccupationName,
                        PQualification = ParentDetails.PQualification,
                        MobileNo = ParentDetails.MobileNo,
                        PMobileNo = ParentDetails.PMobileNo,
                        MobilePno = ParentDetails.MobilePno,
                        FHobby = ParentDetails.FHobby,
                        // Mother Details
                        MFirstName = ParentDetails.MFirstName,
                        MLastName = ParentDetails.MLastName,
                        MDob = ParentDetails.MDob,
                        MOccupationID = ParentDetails.MOccupationID,
                        MQualification = ParentDetails.MQualification,
                        MMobileNo = ParentDetails.MMobileNo,
                        MobilePnoM = ParentDetails.MobilePnoM,
                        MHobby = ParentDetails.MHobby,
                        // Guardian  Details
                        GFFirstName = ParentDetails.GFFirstName,
                        GFLastName = ParentDetails.GFLastName,
                        GFDob = ParentDetails.GFDob,
                        FgOccupationID = ParentDetails.FgOccupationID,
                        FgQualification = ParentDetails.FgQualification,
                        FgMobileNo = ParentDetails.FgMobileNo,
                        FGHobby = ParentDetails.FGHobby,
                        GMFirstName = ParentDetails.GMFirstName,
                        GMLastName = ParentDetails.GMLastName,
                        GMDob = ParentDetails.GMDob,
                        GmOccupationID = ParentDetails.GmOccupationID,
                        GmQualification = ParentDetails.GmQualification,
                        GmMobileNo = ParentDetails.GmMobileNo,
                        GMHobby = ParentDetails.GMHobby,
                        // Guardian Address Details
                        GFZoneID = ParentDetails.GFZoneID,
                        GFDistrictID = ParentDetails.GFDistrictID,
                        GFVdcID = ParentDetails.GFVdcID,
                        GFWardNo = ParentDetails.GFWardNo,
                        GFVillage = ParentDetails.GFVillage
                    })
                ).ConfigureAwait(false);

                // Success requires both calls to return 1. Any other value shows the generic error
                // and keeps the form open.
                if (responses.All(x => x == 1))
                {
                    ToastService.ShowSuccess("Student updated successfully");
                    // The shared container is told which student changed, and the StudentProfile
                    // flag is removed without waiting. GoBack then closes the dialog or navigates.
                    ContainerService.GetUpdatedStudentInfo(Id);
                    _ = LocalStorage.RemoveItemAsync("StudentProfile");
                    GoBack();
                    return;
                }

                ToastService.ShowError("Something went wrong. Please try again later");
                return;
            }

            if (Id <= 0)
            {
                // Insert path. StudentDetails is completed here and sent as a whole, so these
                // assignments overwrite whatever the form held in these fields.
                StudentDetails.Status = "Active";
                StudentDetails.OfcId = AuthResponse?.OfficeId ?? 0;
                // The bus fee applies only to a Day Scholar with a stop: a fee of 500 gives 500,
                // while a boarder or a missing stop gives 0.
                StudentDetails.BusFee = BusRouteStop != null && StudentDetails.DsBr == "Day Scholar" ? BusRouteStop?.Fee ?? 0 : 0;
                StudentDetails.AYearId = YearId;
                // Section and shift come from the chosen pair, or 0 when none is chosen.
                StudentDetails.SectionId = ShiftSection?.SectionId ?? 0;
                StudentDetails.ShiftId = ShiftSection?.ShiftId ?? 0;
                // Roll numbers are requested for the class and the current year in the Nepali
                // calendar. TwoFirstInt becomes RollNo, narrowed to short, and TwoSecondInt
                // becomes the exam roll number text.
                var roll = await MasterDataService.GetRollNo(StudentDetails.ClassId, (short)(DateTime.Now.ToNepaliDate().Year));
                StudentDetails.RollNo = (short)roll.TwoFirstInt;
                StudentDetails.ExamRollNo = roll.TwoSecondInt.ToString();

                // One request carries the student info, details and parent record, together with
                // the menu, application and onboarding data.
                var id = await StudentInfoesClient.InsertAsync(new DtoForStudentRegistration
                {
                    StudentInfoes = new DtoForStudentInfoes
                    {
                        OnBoardingIdentityId = OnBoardingIdentityId,
                        FirstName = StudentInfoes.FirstName,
                        MiddleName = StudentInfoes.MiddleName,
                        LastName = StudentInfoes.LastName,
                        Dob = StudentInfoes.Dob,
                        DobRoman = StudentInfoes.Dob.ConvertNepaliDateToRoman(),
                        Gender = StudentInfoes.Gender,
                        CastId = StudentInfoes.CastID,
                        NationalityCountryId = StudentInfoes.NationalityCountryId,
                        ReligionId = StudentInfoes.ReligionID,
                        FreeId = StudentDetails.FreeId,
                        ScholarshipTypeId = ScholarshipTypeId,
                        BloodGroup = StudentInfoes.BloodGroup,
                        PappId = StudentInfoes.PappId,
                        GappId = StudentInfoes.GappId,
                        Email = StudentInfoes.EmailAddress,
                        PhoneNo = StudentInfoes.PhoneNo,
                        Image = StudentInfoes.Image,
                        RegYear = YearId,
                        OfficeId = AuthResponse?.OfficeId ?? 0,
                    },
                    StudentDetails = StudentDetails,

                    StudentParent = new DtoForParent
                    {
                        // Parent Address
                        FullAddress = YearId == 4 ? PermanentAddressValue?.Replace("-", "") : PermanentAddressValue,
                        StudentAddressDetails = address,
                        ZoneID = ParentDetails.ZoneID,
                        DistrictID = ParentDetails.DistrictID,
                        VdcID = ParentDetails.VdcID,
                        WardNo = ParentDetails.WardNo,
                        Village = ParentDetails.Village,
                        TFullAddress = YearId == 4 ? TemporaryAddressValue?.Replace("-", "") : TemporaryAddressValue,
                        TStudentAddressDetail = tAddress,
                        TZoneID = ParentDetails.TZoneID,
                        TDistrictID = ParentDetails.TDistrictID,
                        TVdcID = ParentDetails.TVdcID,
                        TWardNo = ParentDetails.TWardNo,
                        TVillage = ParentDetails.TVillage,
                        Email = ParentDetails.Email,
                        // Father Details
                        PFirstName = ParentDetails.PFirstName,
                        PLastName = ParentDetails.PLastName,
                        PDob = ParentDetails.PDob,
                        POccupationID = ParentDetails.POccupationID,
                        OccupationName = ParentDetails.OccupationName,
                        PQualification = ParentDetails.PQualification,
                        MobileNo = ParentDetails.MobileNo,
                        PMobileNo = ParentDetails.PMobileNo,
                        MobilePno = ParentDetails.MobilePno,
                        FHobby = ParentDetails.FHobby,
                        // Mother Details
                        MFirstName = ParentDetails.MFirstName,
                        MLastName = ParentDetails.MLastName,
                        MDob = ParentDetails.MDob,
                        MOccupationID = ParentDetails.MOccupationID,
                        MQualification = ParentDetails.MQualification,
                        MMobileNo = ParentDetails.MMobileNo,
                        MobilePnoM = ParentDetails.MobilePnoM,
                        MHobby = ParentDetails.MHobby,
                        // Guardian  Details
                        GFFirstName = ParentDetails.GFFirstName,
                        GFLastName = ParentDetails.GFLastName,
                        GFDob = ParentDetails.GFDob,
                        FgOccupationID = ParentDetails.FgOccupationID,
                        FgQualification = ParentDetails.FgQualification,
                        FgMobileNo = ParentDetails.FgMobileNo,
                        FGHobby = ParentDetails.FGHobby,
                        GMFirstName = ParentDetails.GMFirstName,
                        GMLastName = ParentDetails.GMLastName,
                        GMDob = ParentDetails.GMDob,
                        GmOccupationID = ParentDetails.GmOccupationID,
                        GmQualification = ParentDetails.GmQualification,
                        GmMobileNo = ParentDetails.GmMobileNo,
                        GMHobby = ParentDetails.GMHobby,
                        // Guardian Address Details
                        GFZoneID = ParentDetails.GFZoneID,
                        GFDistrictID = ParentDetails.GFDistrictID,
                        GFVdcID = ParentDetails.GFVdcID,
                        GFWardNo = ParentDetails.GFWardNo,
                        GFVillage = ParentDetails.GFVillage
                    },
                    BusStopId = BusRouteStop?.RouteStopId,
                    SubMenuId = SubMenuId,
                    ApplicationUrl = ApplicationUrl,
                    MenuUrl = eMenuUrl.StudentRegistration,
                    ApplicationId = (int)CYRODEX.Shared.Enum.ServiceName.Scoms,
                    OnBoardingId = OnboardingStudent?.Id
                }).ConfigureAwait(false);
                // A positive id means the insert succeeded; zero or less shows the generic error.
                if (id > 0)
                {
                    ToastService.ShowSuccess("Student registered successfully");
                    // For an onboarding applicant, its Id and the value 3 are passed to
                    // UpdateIsApprovedAsync before the form closes.
                    if(OnboardingStudent is not null)
                        await StudentOnBoardingClient.UpdateIsApprovedAsync(OnboardingStudent.Id, 3);
                    GoBack();
                    return;
                }

                ToastService.ShowError("Something went wrong. Please try again later");
                return;
            }
        }
        catch (HttpRequestException ex)
        {
            Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // The spinner falls on success, on failure and on exception.
            ShowSpinner = false;
        }
    }

    /// <summary>
    /// Validates the details of a student asynchronously.
    /// </summary>
    /// <returns>A task that represents the asynchronous operation. The task result contains a list of error messages, if any.</returns>
    private async Task<List<string>> StudentPersonalDetailsValidationAsync()
    {
        // ErrorMessage is a shared list that is cleared and returned, so callers get the same
        // instance. It holds at most one message because each check returns on its first failure.
        ErrorMessage.Clear();

        // Presence checks come before character checks, so a blank name is reported as missing
        // rather than invalid.
        if (string.IsNullOrWhiteSpace(StudentInfoes.FirstName))
        {
            await FirstNameTxtBox.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("First Name is required");
            return ErrorMessage;
        }
        if (string.IsNullOrWhiteSpace(StudentInfoes.LastName))
        {
            await LastNameTxtBox.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Last Name is required");
            return ErrorMessage;
        }
        // A filled name must pass StringHelper.IsAlphabets.
        if (!string.IsNullOrWhiteSpace(StudentInfoes.FirstName) && !StringHelper.IsAlphabets(StudentInfoes.FirstName))
        {
            await FirstNameTxtBox.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Student's First Name should not contain numeric characters");
            return ErrorMessage;
        }
        if (!string.IsNullOrWhiteSpace(StudentInfoes.LastName) && !StringHelper.IsAlphabets(StudentInfoes.LastName))
        {
            await LastNameTxtBox.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Student's Last Name should not contain numeric characters");
            return ErrorMessage;
        }
        // Dob holds the date text that DobSelected accepted.
        if (string.IsNullOrWhiteSpace(StudentInfoes.Dob))
        {
            await DobDatePicker.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Date of Birth is required");
            return ErrorMessage;
        }
        if (string.IsNullOrWhiteSpace(StudentInfoes.Gender))
        {
            await GenderDrpdown.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Gender is required");
            return ErrorMessage;
        }
        // Scholarship is required only for new registrations. If StudentDetails were null, the
        // lifted comparison would be false and the check would pass.
        if (StudentDetails?.FreeId <= 0 && Id <= 0)
        {
            await ScholarshipDrpdown.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Scholarship is required");
            return ErrorMessage;
        }
        // PhoneNo is always passed to the helper, so MobileNoValidation decides whether a blank
        // number passes.
        if (!MobileNoValidation.IsValidMobileNumber(StudentInfoes.PhoneNo))
        {
            await StudentPhNoTxtBox.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Phone Number is not valid");
            return ErrorMessage;
        }

        return ErrorMessage;
    }

    /// <summary>
    /// Validates the student academic details asynchronously.
    /// </summary>
    /// <returns>A task representing the asynchronous operation. The task result contains a list of error messages.</returns>
    private async Task<List<string>> StudentAcademicDetailsValidationAsync()
    {
        // Checks run in screen order: class, shift section, group. A class without groups fails
        // here because its GroupId was set to 0.
        ErrorMessage.Clear();

        if (StudentDetails.ClassId <= 0)
        {
            await ClassDrpdown.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Class is required");
            return ErrorMessage;
        }
        if (ShiftSection == null)
        {
            await ShiftSectionDrpdown.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Shift and Section is required");
            return ErrorMessage;
        }
        if (StudentDetails.GroupId <= 0)
        {
            await GroupTypeDrpdown.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Group is required");
            return ErrorMessage;
        }

        return ErrorMessage;
    }

    /// <summary>
    /// Validates the parent details asynchronously.
    /// </summary>
    /// <returns>A task representing the asynchronous operation. The task result contains a list of error messages, if any.</returns>
    private async Task<List<string>> ParentDetailsValidationAsync()
    {
        // The father's names and mobile must be present, then the mother's names. Filled names
        // must pass StringHelper.IsAlphabets.
        ErrorMessage.Clear();

        if (string.IsNullOrWhiteSpace(ParentDetails.PFirstName))
        {
            FatherFirstNameTxtBox?.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Father's First Name is required");
            return ErrorMessage;
        }
        if (string.IsNullOrWhiteSpace(ParentDetails.PLastName))
        {
            FatherLastNameTxtBox?.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Father's Last Name is required");
            return ErrorMessage;
        }
        if (!string.IsNullOrWhiteSpace(ParentDetails.PFirstName) && !StringHelper.IsAlphabets(ParentDetails.PFirstName))
        {
            FatherFirstNameTxtBox?.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Father's First Name should not contain numeric characters");
            return ErrorMessage;
        }
        if (!string.IsNullOrWhiteSpace(ParentDetails.PLastName) && !StringHelper.IsAlphabets(ParentDetails.PLastName))
        {
            FatherLastNameTxtBox?.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Father's Last Name should not contain numeric characters");
            return ErrorMessage;
        }
        if (string.IsNullOrWhiteSpace(ParentDetails.MobileNo))
        {
            FatherMobileNoTxtBox?.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Father's Phone Number is required");
            return ErrorMessage;
        }
        if (string.IsNullOrWhiteSpace(ParentDetails.MFirstName))
        {
            MotherFirstNameTxtBox?.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Mother's First Name is required");
            return ErrorMessage;
        }
        if (!string.IsNullOrWhiteSpace(ParentDetails.MFirstName) && !StringHelper.IsAlphabets(ParentDetails.MFirstName))
        {
            MotherFirstNameTxtBox?.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Mother's First Name should not contain numeric characters");
            return ErrorMessage;
        }
        if (string.IsNullOrWhiteSpace(ParentDetails.MLastName))
        {
            MotherLastNameTxtBox?.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Mother's Last Name is required");
            return ErrorMessage;
        }
        if (!string.IsNullOrWhiteSpace(ParentDetails.MFirstName) && !StringHelper.IsAlphabets(ParentDetails.MFirstName))
        {
            MotherFirstNameTxtBox?.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Mother's First Name should not contain numeric characters");
            return ErrorMessage;
        }
        if (!string.IsNullOrWhiteSpace(ParentDetails.MLastName) && !StringHelper.IsAlphabets(ParentDetails.MLastName))
        {
            MotherLastNameTxtBox?.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Mother's Last Name should not contain numeric characters");
            return ErrorMessage;
        }
        // Email is optional and is checked for format only when filled.
        if (!string.IsNullOrWhiteSpace(ParentDetails.Email))
        {
            if (!EmailValidation.IsEmailAddress(ParentDetails.Email))
            {
                EmailTxtBox?.FocusAsync().ConfigureAwait(false);
                ErrorMessage.Add("Email is not valid");
                return ErrorMessage;
            }
        }
        // Format checks for both mobile numbers come last, after all required fields.
        if (!MobileNoValidation.IsValidMobileNumber(ParentDetails.MobileNo))
        {
            FatherMobileNoTxtBox?.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Father's Phone Number is not valid");
            return ErrorMessage;
        }
        if (!MobileNoValidation.IsValidMobileNumber(ParentDetails.MMobileNo))
        {
            MotherMobileNoTxtBox?.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Mother's Phone Number is not valid");
            return ErrorMessage;
        }

        return ErrorMessage;
    }

    /// <summary>
    /// Validates the parent address asynchronously.
    /// </summary>
    /// <returns>A task representing the asynchronous operation. The task result contains a list of error messages.</returns>
    private async Task<List<string>> ParentAddressValidationAsync()
    {
        ErrorMessage.Clear();

        // The permanent address counts as chosen only when its zone, district and VDC ids are all
        // positive. An entry with ZoneId 3 and DistrictId 0, for example, fails.
        if (ParentDetails is null || ParentDetails.ZoneID <= 0 || ParentDetails.DistrictID <= 0 || ParentDetails.VdcID <= 0)
        {
            PermanentAddressDropdown?.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Permanent Address is required");
        }

        return ErrorMessage;
    }

    /// <summary>
    /// Navigates to the appropriate page based on the value of the Id parameter.
    /// </summary>
    private void GoBack()
    {
        // A form in a host's dialog hands the save to the host, which closes it and reloads its list.
        if (DialogClose.HasDelegate)
        {
            _ = InvokeAsync(() => DialogClose.InvokeAsync(true));
            return;
        }
        // Otherwise edits return to the profile page and new registrations return to the student list.
        NavigationManager.NavigateTo(Id > 0 ? "/student/profile" : "/students");
    }

    /// <summary>
    /// Handles the event when a registration date is selected.
    /// </summary>
    /// <param name="regDate">The selected registration date.</param>
    protected void RegistrationDateSelected(string regDate)
    {
        // Stored as the picker's text without parsing.
        StudentInfoes.RegDate = regDate;
    }

    /// <summary>
    /// Handles the selection of a date of birth.
    /// </summary>
    /// <param name="dob">The selected date of birth.</param>
    protected void DobSelected(string dob)
    {
        // The chosen date is parsed as a Nepali date and compared with today converted to that
        // calendar. A later date is rejected with a toast and Dob stays unchanged; today itself is
        // accepted.
        var todayDateNepali = DateTime.Now.ToNepaliDate();
        var parsedNepaliDate = NepaliDate.Parse(dob);
        if (parsedNepaliDate > todayDateNepali)
        {
            ToastService.ShowError("Date of Birth cannot be greater than today's date");
        }
        else
        {
            StudentInfoes.Dob = dob;
        }
    }

    /// <summary>
    /// Called when the value of the student's last name is changed.
    /// </summary>
    /// <param name="value">The new value of the student's last name.</param>
    private void StudentLastNameChanged(string value)
    {
        // Edits leave the parent names alone. For new registrations, each of the four parent and
        // guardian last names is filled only while blank, so typed names are never replaced.
        if (Id > 0) return;
        if (string.IsNullOrWhiteSpace(ParentDetails.PLastName)) ParentDetails.PLastName = value;
        if (string.IsNullOrWhiteSpace(ParentDetails.MLastName)) ParentDetails.MLastName = value;
        if (string.IsNullOrWhiteSpace(ParentDetails.GFLastName)) ParentDetails.GFLastName = value;
        if (string.IsNullOrWhiteSpace(ParentDetails.GMLastName)) ParentDetails.GMLastName = value;
    }

    /// <summary>
    /// Only a false status is passed on to DialogClose; a true status does nothing here.
    /// </summary>
    private async Task HandleDialogSubmitAsync(bool status)
    {
        if (!status)
        {
            await DialogClose.InvokeAsync(status).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Enter or Tab advances like the Next button unless that button is disabled.
    /// </summary>
    private async Task NextOnEnterAsync(KeyboardEventArgs e)
    {
        if (NextButtonDisabled) return;
        if (e.Key is "Enter" or "Tab") await NextAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// FreeId 1 clears the scholarship. Any other value takes the first loaded scholarship type's
    /// id, or 0 when none are loaded.
    /// </summary>
    private void FreeTypeChanged(short freeTypeId)
    {
        StudentDetails.FreeId = freeTypeId;
        if (StudentDetails.FreeId == 1)
        {
            StudentDetails.ScholarshipTypeId = 0;
        }
        else
        {
            var scholarship = ScholarshipTypes.FirstOrDefault();
            StudentDetails.ScholarshipTypeId = (short)(scholarship?.Id ?? 0);
        }
    }

    /// <summary>
    /// Stores the selection and copies its zone, district and VDC ids, each 0 when address is null.
    /// </summary>
    private void OnPermanentAddressChanged(DtoFoGetAddress address)
    {
        SelectedPermanentAddress = address;
        ParentDetails.ZoneID = (short)(address?.ZoneId ?? 0);
        ParentDetails.DistrictID = (short)(address?.DistrictId ?? 0);
        ParentDetails.VdcID = (short)(address?.VdcId ?? 0);

        // Mirroring to the temporary address happens only for a new registration without a Parent
        // and only before a temporary zone is set, so the first choice seeds it once.
        if (Id > 0 || Parent is not null || ParentDetails.TZoneID > 0)
            return;

        // Both pickers then share the same list. The temporary text takes only the Address part
        // rather than the full formatted string.
        TemporaryAddresses = PermanentAddresses;
        SelectedTemporaryAddress = address;
        TemporaryAddressValue = address?.Address;
        ParentDetails.TZoneID = ParentDetails.ZoneID;
        ParentDetails.TDistrictID = ParentDetails.DistrictID;
        ParentDetails.TVdcID = ParentDetails.VdcID;
    }
}
