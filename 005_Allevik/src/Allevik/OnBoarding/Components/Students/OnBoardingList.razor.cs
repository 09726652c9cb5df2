/*
 * Lists student entrance forms for a chosen academic year and status filter, and runs the
 * onboarding steps around that list. Startup reads the sub-menu, page size, year list and user
 * year, then loads the forms; changing the year or status reloads through the same refresh method.
 * Adding a student opens a search by mobile number and date of birth, then a found or not-found
 * dialog, then the entry form, whose submit reloads the list. The grid's sorted rows feed PDF and
 * Excel export and switch the export and admit-card buttons on or off.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.OnBoarding;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.StudentEntrance;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System.Net.Http;

namespace Allevik.OnBoarding.Components.Students
{
    public partial class OnBoardingList
    {

        #region Injection
        /// <summary>
        /// Used only by AdmitCardGenerationAsync to build the admit-card PDF.
        /// </summary>
        [Inject]
        public IPdfGenerationService PdfGenerationService { get; set; }

        [Inject]
        public IExportService ExportService { get; set; }
        [Inject]
        public IJSRuntime JsRuntime { get; set; }

        [Inject]
        public ILocalStorageService LocalStorageService { get; set; }

        [Inject]
        public IStudentOnBoardingClient StudentOnBoardingClient { get; set; }

        [Inject]
        public CYRODEX.UI.Components.Interface.IToastService ToastService { get; set; }

        [Inject]
        public IAuthService AuthService { get; set; }
        #endregion

        #region Parameters
        [Parameter]
        public Guid SubMenuId { get; set; }

        [Parameter]
        public string ApplicationUrl { get; set; }

        [Parameter]
        public string MenuUrl { get; set; }

        [Parameter]
        public bool HideDynamicActions { get; set; }

        [Parameter]
        public EventCallback<DtoForStudentEntranceForm> OnGridRowClicked { get; set; }

        [Parameter]
        public bool ShowGridAction { get; set; } = true;

        [Parameter]
        public EntranceFormFilterBy EntranceFormFilterBy { get; set; } = EntranceFormFilterBy.New;

        [Parameter]
        public bool EnableStatusFilter { get; set; } = true;
        #endregion

        #region Properties
        /// <summary>
        /// Filled by RefreshStudentEntranceForms; stays unset until the first load returns, and
        /// keeps its old value when a load throws.
        /// </summary>
        public List<DtoForStudentEntranceForm> StudentEntranceFormList { get; set; }

        public ScomsGridView<DtoForStudentEntranceForm> StudentEntranceFormListGridView { get; set; }

        /// <summary>
        /// Result of the last mobile-number and date-of-birth search; null or holding no forms
        /// counts as "not found".
        /// </summary>
        public TenantWiseStudentProfile TenantWiseStudentProfile { get; set; }
        public bool ShowSpinner { get; set; }

        public bool ShowEntryForm { get; set; }


        /// <summary>
        /// Passed to the entry form; both the found and not-found dialog paths set it to 0.
        /// </summary>
        public int StudentId { get; set; }

        //Search StudentEntry Dialog
        public bool ShowPreEntryDialog { get; set; }

        //Pre Entry Dialog Buttons
        public bool DisablePreEntryDialogPrimaryBtn { get; set; }  //Pre entry Dialog Search button clicked, so until the search is end Search button will be disabled

        public string PreEntryDialogPrimaryBtnText { get; set; } //Search Button Name will change to Searching... etc

        public string Dob { get; set; }
        public string MobileNo { get; set; }

        public bool ShowStudentNotFoundDialog { get; set; }
        public bool ShowStudentFoundDialog { get; set; }

        public DtoForStudentEntranceForm StudentEntranceFormForDisplay { get; set; }

        public bool ShowAutoFilledStudentEntryForm { get; set; }

        public List<DtoForYear> Years { get; set; }

        /// <summary>
        /// Starts from ScomsConfig.UserYear and is replaced by OnYearChangedAsync; it also picks
        /// the year label printed on admit cards.
        /// </summary>
        public short YearId { get; set; }

        //SubMenu Details
        public DtoForSubMenus SubMenu { get; set; }

        public int PageSize { get; set; }

        //Admit Card Generation
        public string ExamDate { get; set; }

        /// <summary>
        /// Only the time of day is used: AdmitCardGenerationAsync formats it with "hh:mm tt", so
        /// 14:30 becomes "02:30 PM".
        /// </summary>
        public DateTime ReportingTime { get; set; }

        public DateTime ExamTime { get; set; }

        public string ExamCenter { get; set; }

        public bool ShowAdmitCardGenerationDialog { get; set; }

        /// <summary>
        /// Set from the whole loaded StudentEntranceFormList, not from the grid's sorted rows.
        /// </summary>
        public List<DtoForStudentEntranceForm> StudentEntranceFormForAdmitCards { get; set; }
        #endregion

        #region LifeCycleEvents
        protected override async Task OnInitializedAsync()
        {
            // Allows one full repeat of the startup steps after the first HttpRequestException; a
            // second one is reported and ends the loop.
            bool hasUnauthorizedRetry = false;
            bool retry;

            do
            {
                retry = false;

                try
                {
                    ShowSpinner = true;

                    //SubMenu Details
                    SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

                    //Calculate Screen Size
                    PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);

                    // Get Years from local storage
                    Years = await LocalStorageService.GetItemAsync<List<DtoForYear>>("years").ConfigureAwait(false);

                    YearId = ScomsConfig.UserYear;

                    // Refresh handles its own HttpRequestException, so only failures from the
                    // earlier steps can reach the retry handlers below.
                    await RefreshStudentEntranceForms().ConfigureAwait(false);
                }
                catch (HttpRequestException) when (!hasUnauthorizedRetry)
                {
                    // The `when` filter lets only the first failure land here; setting the flag
                    // sends any later one to the next handler.
                    retry = true;
                    hasUnauthorizedRetry = true;
                }
                catch (HttpRequestException ex)
                {
                    HandleException.HttpRequestException(ex, ToastService);
                    // Leaves the loop at once; the finally block still clears the spinner.
                    break;
                }
                catch (Exception ex)
                {
                    // Any other error is shown once; retry stays false, so the loop ends.
                    ToastService.ShowError(ex.Message);
                }
                finally
                {
                    ShowSpinner = false;
                }
            } while (retry);


        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The column titles line up by position with the fields of the anonymous rows, so both
        /// lists must change together.
        /// </summary>
        private (List<string> columns, List<object> data) PrepareExportData()
        {
            List<string> columns = new()
            {
                "Form No",
                "Admission Date",
                "Student Name",
                "Father Name",
                "Class",
                "Dob",
                "Gender",
                "Contact No",
                "Address",
                "Institution"
            };

            // Uses the grid's SortedDataSource so the export follows the on-screen order; if the
            // grid reference or its source is null, data is null. A row with FirstName "Ram" and
            // LastName "Thapa" exports StudentName "Ram Thapa".
            List<object> data = StudentEntranceFormListGridView?.SortedDataSource?.Select(x => new
            {
                FormNo = x.FormNo,
                AdmDate = x.AdmDate,
                StudentName = x.FirstName + " " + x.LastName,
                FatherName = x.FFirstName + " " + x.FLastName,
                ClassName = x.ClassName,
                ActualDob = x.Dob,
                Gender = x.Gender.ToString(),
                ContactNo = x.ContactNo,
                Address = x.Address,
                Institution = x.InstitutionName
            }).ToList<object>();

            return (columns, data);
        }

        private async Task ExportToPdfAsync()
        {
            var (columns, data) = PrepareExportData();
            await ExportService.ExportToPdfAsync(columns, data).ConfigureAwait(false);
        }

        private async Task ExportToExcelAsync()
        {
            var (columns, data) = PrepareExportData();
            // The file name carries today's date converted to the Nepali calendar.
            await ExportService.ExportToExcelAsync(columns, data, $"Onboarding_{DateTime.Now.ToNepaliDate()}").ConfigureAwait(false);
        }

        private bool DisableExportBtn()
        {
            // Comparing with `!= true` turns a null grid or null source into true, so the button
            // stays disabled until rows exist.
            return StudentEntranceFormListGridView?.SortedDataSource?.Any() != true;
        }
        private async Task RefreshStudentEntranceForms()
        {
            try
            {
                ShowSpinner = true;

                StudentEntranceFormList = await StudentOnBoardingClient.GetEntranceFormsAsync(YearId, EntranceFormFilterBy).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowSpinner = false;
                // The awaits above use ConfigureAwait(false), so this can resume off the
                // renderer's context; InvokeAsync sends the re-render back to it. The returned
                // task is not awaited.
                InvokeAsync(StateHasChanged);
            }
        }
        private async Task OnYearChangedAsync(short yearId)
        {
            YearId = yearId;

            await RefreshStudentEntranceForms().ConfigureAwait(false);
        }


        private void OpenStudentEntryForm(int studentId)
        {
            StudentId = studentId;

            ShowEntryForm = true;
        }

        /// <summary>
        /// A false status means the form was closed without saving, so both form flags are cleared
        /// and nothing reloads.
        /// </summary>
        private async Task HandleStudentEntryFormSubmitAsync(bool status)
        {
            if (!status)
            {
                ShowEntryForm = false;
                ShowAutoFilledStudentEntryForm = false;
                return;
            }

            // The list reloads before the form closes, so the grid shows the new entry once the
            // form is gone.
            await RefreshStudentEntranceForms().ConfigureAwait(false);

            ShowEntryForm = false;

            ShowAutoFilledStudentEntryForm = false;
        }

        /// <summary>
        /// Resets the search dialog to its idle state and clears both inputs before showing it.
        /// </summary>
        private void OnAddBtnClicked()  //Open Search StudentEntry dialog
        {
            PreEntryDialogPrimaryBtnText = "Search";

            DisablePreEntryDialogPrimaryBtn = false;

            Dob = string.Empty;

            MobileNo = string.Empty;

            ShowPreEntryDialog = true;
        }

        private void OnDobChanged(string dob)
        {
            Dob = dob;
        }

        /// <summary>
        /// False means the dialog was cancelled; otherwise the search runs with the button locked
        /// and its label changed until the lookup ends.
        /// </summary>
        private async Task HandleSearchStudentEntryDialogSubmitAsync(bool status)
        {
            if (!status)
            {
                ShowPreEntryDialog = false;
                return;
            }
            try
            {
                DisablePreEntryDialogPrimaryBtn = true;

                PreEntryDialogPrimaryBtnText = "Searching...";

                TenantWiseStudentProfile = await AuthService.StudentsProfileByTenantAsync(MobileNo, Dob).ConfigureAwait(false);

                //If Student not available
                if (TenantWiseStudentProfile == null || TenantWiseStudentProfile?.StudentEntranceForms?.Any() != true)
                {
                    ShowStudentNotFoundDialog = true;
                    return;
                }

                //Else
                StudentEntranceFormForDisplay = TenantWiseStudentProfile?.StudentEntranceForms?.FirstOrDefault();

                ShowStudentFoundDialog = true;
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);

                // A failed lookup still opens the not-found dialog, so the user can go on with a
                // blank form.
                ShowStudentNotFoundDialog = true;
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);

                ShowStudentNotFoundDialog = true;
            }
            finally
            {
                DisablePreEntryDialogPrimaryBtn = false;

                PreEntryDialogPrimaryBtnText = "Search";

                // Runs on every path, including the early return above, so the search dialog
                // always closes and its button is re-enabled.
                ShowPreEntryDialog = false;  //Close the Student Search Dialog
            }
        }

        /// <summary>
        /// True opens a blank entry form, false only closes the dialog.
        /// </summary>
        private void OnStudentNotFoundDialogSubmit(bool status)  // Student not found dialog
        {
            if (!status)
            {
                ShowStudentNotFoundDialog = false;
            }
            else  //New Student Form open with blank fields
            {
                OpenStudentEntryForm(0);

                ShowStudentNotFoundDialog = false;
            }
        }

        /// <summary>
        /// Closes the found dialog and opens the entry form with StudentId 0.
        /// </summary>
        private void OnProceedToAutoFill()  //Student found
        {
            ShowStudentFoundDialog = false;

            OpenStudentEntryForm(0);
        }

        /// <summary>
        /// Forwards the clicked row to the parent only when it has bound a handler.
        /// </summary>
        private async Task OnboardingGridRowClickedAsync(DtoForStudentEntranceForm student)
        {
            if (OnGridRowClicked.HasDelegate)
                await OnGridRowClicked.InvokeAsync(student).ConfigureAwait(false);
        }

        /// <summary>
        /// Stores the chosen status in the parameter property and reloads the list with it.
        /// </summary>
        private async Task OnStatusChangedAsync(EntranceFormFilterBy entranceFormFilter)
        {
            EntranceFormFilterBy = entranceFormFilter;

            await RefreshStudentEntranceForms().ConfigureAwait(false);
        }

        /// <summary>
        /// Every opening resets the date and centre to empty and both times to now, so values from
        /// an earlier print do not carry over.
        /// </summary>
        private void OpenAdmitCardGenerationDialog(List<DtoForStudentEntranceForm> studentEntranceForms)
        {
            StudentEntranceFormForAdmitCards = studentEntranceForms;

            ShowAdmitCardGenerationDialog = true;

            ExamDate = string.Empty;

            ReportingTime = DateTime.Now;

            ExamTime = DateTime.Now;

            ExamCenter = string.Empty;
        }

        /// <summary>
        /// The dialog closes before the PDF is built, whether or not the user confirmed.
        /// </summary>
        private async Task AdmitCardGenerationAsync(bool status)
        {
            if (!status)
            {
                ShowAdmitCardGenerationDialog = false;

                return;
            }

            //Generate Admit Cards
            ShowAdmitCardGenerationDialog = false;

            // The year label is SYear of the Years entry whose AyearId equals YearId, or null when
            // no entry matches.
            await PdfGenerationService.GenerateEntranceAdmitCardPdfAsync(StudentEntranceFormForAdmitCards, ExamDate, ReportingTime.ToString("hh:mm tt"), ExamTime.ToString("hh:mm tt"), ExamCenter, Years.FirstOrDefault(x => x.AyearId == YearId)?.SYear).ConfigureAwait(false);
        }

        private void ExamDateChanged(string date)
        {
            ExamDate = date;
        }

        /// <summary>
        /// Prints admit cards for every loaded form, regardless of the grid's sorting.
        /// </summary>
        private void PrintAdmitCards()
        {
            OpenAdmitCardGenerationDialog(StudentEntranceFormList);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Same rule as DisableExportBtn: disabled unless the grid has at least one row.
        /// </summary>
        private bool DisableGenerateAdmitCardBtn()
        {
            return StudentEntranceFormListGridView?.SortedDataSource?.Any() != true;
        }
        #endregion
    }
}
