/*
 * Code-behind for a student entrance form. On initialisation it seeds the form from the
 * date-of-birth and mobile parameters and loads years, office details and organisation info from
 * local storage. It filters classes by the office type, loads institutions and, for an existing
 * student, fetches the saved form and its address. The address search box clears the location ids
 * on each keystroke and queries after three characters; choosing a result writes its ids back.
 * Submitting validates, then creates or updates depending on StudentId, and reports to the parent
 * through OnClose.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.OnBoarding;
using CYRODEX.Shared.Dtos.Address;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.StudentEntrance;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Blazored.LocalStorage;
using Allevik.Scoms.Shared;

namespace Allevik.OnBoarding.Components.Students
{
    public partial class OnBoardingForm
    {
        [Parameter]
        public DtoForStudentEntranceForm StudentEntranceForm { get; set; } = new();

        [Inject]
        public IAddressClient AddressClient { get; set; }
        [Inject]
        public IMasterDataService MasterDataService { get; set; }
        [Inject]
        public IStudentOnBoardingClient StudentOnBoardingClient { get; set; }

        [Inject]
        public CYRODEX.UI.Components.Interface.IToastService ToastService { get; set; }
        [Inject]
        public ILocalStorageService LocalStorageService { get; set; }

        [Parameter]
        public string Dob { get; set; }
        [Parameter]
        public string MobileNo { get; set; }
        [Parameter]
        public int StudentId { get; set; }

        [Parameter]
        public EventCallback<bool> OnClose { get; set; }
        /// <summary>
        /// Bound to the add-institution dialog; the same instance is attached to the form and added
        /// to Institutions when the dialog is confirmed.
        /// </summary>
        public DtoForInstitution Institution { get; set; } = new();
        public List<DtoForInstitution> Institutions { get; set; }
        public DtoForOfficeDetail OfficeDetail { get; set; }
        public DtosForOrgnAuthResponse AuthResponse { get; set; }
        public List<DtoForStudentClasses> Classes { get; set; }
        public List<DtoForYear> Years { get; set; }
        public bool ShowSpinner { get; set; }
        public bool DisablePrimaryBtn { get; set; }
        public string PrimaryBtnText { get; set; }
        public bool ShowInstitutionDialog { get; set; }
        public List<string> ErrorMessages { get; set; } = new List<string>();
        public DtoFoGetAddress SelectedAddress { get; set; }
        public string AddressValue { get; set; }
        public List<DtoFoGetAddress> Addresses { get; set; }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                DisablePrimaryBtn = false;
                PrimaryBtnText = "Save";
                // These seeded values only survive for a new entry; when StudentId is positive,
                // the form is replaced wholesale by the fetched one further down.
                StudentEntranceForm.Dob = Dob;
                StudentEntranceForm.ContactNo = MobileNo;
                Years = await LocalStorageService.GetItemAsync<List<DtoForYear>>("years").ConfigureAwait(false);
                OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);

                var classes = await MasterDataService.GetClassesAsync().ConfigureAwait(false);
                // Relies on "officeDetails" already being in local storage; if it is absent the
                // dereference throws and the generic catch shows the message as a toast.
                Classes = classes.Where(x => x.TypeId == (int)OfficeDetail.TypeId).ToList();
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo")
                    .ConfigureAwait(false);

                Institutions = await StudentOnBoardingClient.GetInstitutionsAsync().ConfigureAwait(false);

                if (StudentId > 0)
                {
                    StudentEntranceForm = await StudentOnBoardingClient.GetEntranceFormAsync(StudentId)
                        .ConfigureAwait(false);
                }

                // A saved form carries only the VDC name, so the address list is re-queried with
                // that name to rebuild the dropdown selection.
                if (!string.IsNullOrWhiteSpace(StudentEntranceForm.VdcName))
                {
                    Addresses = await AddressClient.GetAddressAsync(StudentEntranceForm.VdcName)
                        .ConfigureAwait(false);
                    // Matched by VdcId rather than by name; if no result matches, SelectedAddress
                    // stays null and the search box shows no selection.
                    SelectedAddress = Addresses.FirstOrDefault(x=>x.VdcId == StudentEntranceForm.VdcId);
                }
            }
            catch (HttpRequestException httpEx)
            {
                HandleException.HttpRequestException(httpEx, ToastService);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message, true);
            }
            finally
            {
                ShowSpinner = false;
            }
        }

        private async Task HandleDialogSubmitAsync(bool status)
        {
            // A false status means the dialog was cancelled, so nothing is validated or saved and
            // the parent is told false.
            if (!status)
            {
                await OnClose.InvokeAsync(false).ConfigureAwait(false);
                return;
            }

            try
            {
                // ValidateForm refills and returns this same list; only its first message is
                // shown, so fixing errors reveals them one at a time.
                ErrorMessages = ValidateForm();
                if (ErrorMessages?.Any() == true)
                {
                    ToastService.ShowError(ErrorMessages.FirstOrDefault(), true);
                    return;
                }
                // Disabling the button while the request is awaited blocks a second submit; the
                // finally block re-enables it on every exit path.
                DisablePrimaryBtn = true;
                PrimaryBtnText = "Saving...";
                // Office and tenant ids always come from configuration and the stored auth
                // response, never from user input, overwriting whatever the form held.
                StudentEntranceForm.OfficeId = ScomsConfig.OfficeId;
                StudentEntranceForm.TenantId = AuthResponse?.OrgnId.ToString();

                CYRODEX.Shared.Dtos.Response.Response response;
                if (StudentId > 0)
                {
                    response = await StudentOnBoardingClient.UpdateEntranceFormAsync(StudentEntranceForm)
                        .ConfigureAwait(false);
                }
                else
                {
                    response = await StudentOnBoardingClient.CreateEntranceFormAsync(StudentEntranceForm).ConfigureAwait(false);
                }

                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message, true);
                    return;
                }

                ToastService.ShowSuccess("Saved Successfully");
                // With ConfigureAwait(false) the continuation may not run on the renderer's
                // context, so the callback is marshalled back through InvokeAsync.
                await InvokeAsync(() => OnClose.InvokeAsync(true)).ConfigureAwait(false);
            }
            catch (HttpRequestException httpEx)
            {
                HandleException.HttpRequestException(httpEx, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);

            }
            finally
            {
                DisablePrimaryBtn = false;
                PrimaryBtnText = "Save";
            }
        }

        private void OnDobChanged(string dob)
        {
            StudentEntranceForm.Dob = dob;
        }

        private void HandleInstitutionDialog(bool status)
        {
            // Cancelling only hides the dialog; the form's institution is left unchanged.
            if (!status)
            {
                ShowInstitutionDialog = false;
                return;
            }

            // IId is copied as it stands, which for a newly typed institution may be zero;
            // validation then accepts the institution by its name instead.
            StudentEntranceForm.InstitutionId = Institution.IId;
            StudentEntranceForm.Institution = Institution;
            StudentEntranceForm.Institution.OfficeId = ScomsConfig.OfficeId;
            StudentEntranceForm.Institution.YearId = ScomsConfig.UserYear;
            Institutions.Add(Institution);
            ShowInstitutionDialog = false;
        }

        private List<string> ValidateForm()
        {
            // Clears the shared list first so messages from a previous submit don't accumulate.
            ErrorMessages.Clear();
            if (string.IsNullOrWhiteSpace(StudentEntranceForm?.FirstName))
                ErrorMessages.Add("First Name is required");
            if (string.IsNullOrWhiteSpace(StudentEntranceForm?.LastName))
                ErrorMessages.Add("Last Name is required");
            if (string.IsNullOrWhiteSpace(StudentEntranceForm?.FFirstName))
                ErrorMessages.Add("Father's First Name is required");
            if (string.IsNullOrWhiteSpace(StudentEntranceForm?.FLastName))
                ErrorMessages.Add("Father's Last Name is required");

            if (string.IsNullOrWhiteSpace(StudentEntranceForm?.Dob))
                ErrorMessages.Add("Date of Birth is required");

            if (string.IsNullOrWhiteSpace(StudentEntranceForm?.ContactNo))
                ErrorMessages.Add("Contact no. is required");

            // These comparisons are lifted: if the form were null they evaluate false and add
            // nothing, whereas the checks below use ?? 0 so a null counts as missing.
            if (StudentEntranceForm?.Gender <= 0)
                ErrorMessages.Add("Gender is required");

            if (StudentEntranceForm?.ClassId <= 0)
                ErrorMessages.Add("Class is required");

            if ((StudentEntranceForm?.ZoneId??0) <= 0)
                ErrorMessages.Add("Zone is required");

            if ((StudentEntranceForm?.DistrictId??0) <= 0)
                ErrorMessages.Add("District is required");

            if ((StudentEntranceForm?.VdcId??0) <= 0)
                ErrorMessages.Add("VDC is required");

            // Passes with either a selected institution id or a named new one; for example,
            // InstitutionId 0 with Name "Central" raises no error.
            if ((StudentEntranceForm?.InstitutionId??0) <= 0 && string.IsNullOrWhiteSpace(StudentEntranceForm?.Institution?.Name))
                ErrorMessages.Add("Institution is required");

            return ErrorMessages;
        }

        private void OnAddressChanged(DtoFoGetAddress address)
        {
            SelectedAddress = address;
            // A null address sets zone, district and VDC all to 0, so the next validation reports
            // them as required.
            StudentEntranceForm.ZoneId = (short)(address?.ZoneId??0);
            StudentEntranceForm.DistrictId = (short)(address?.DistrictId??0);
            StudentEntranceForm.VdcId = (short)(address?.VdcId??0);
            StudentEntranceForm.Address = address?.Address;
        }

        private async Task OnAddressInputAsync(string searchValue)
        {
            AddressValue = searchValue;
            // Every keystroke clears the ids, so text that is typed but never picked from the list
            // fails validation as a missing zone, district and VDC.
            StudentEntranceForm!.ZoneId = 0;
            StudentEntranceForm.DistrictId = 0;
            StudentEntranceForm.VdcId = 0;
            // Short input sends no request: "Ka" just empties the list, while "Kat" triggers a
            // lookup.
            if (searchValue.Length < 3)
            {
                Addresses?.Clear();
                return;
            }

            try
            {
                // On failure the previous Addresses list is kept and the error is shown as a
                // toast.
                Addresses = await AddressClient.GetAddressAsync(searchValue).ConfigureAwait(false);
            }
            catch (HttpRequestException httpEx)
            {
                HandleException.HttpRequestException(httpEx, ToastService);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message, true);
            }
        }
    }
}
