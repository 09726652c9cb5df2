/*
 * Builds the staff user's list of shortcut submenus and routes each selection to its page. On
 * initialization it reads the stored organisation auth data. It then gathers menu entries through
 * MenuService: staff-profile items minus two by name, three academic submission entries, the
 * homework and attendance-submit entries, and all lesson-plan entries. It keeps only production
 * entries unless the organisation is the configured dev tenant. The attendance-submit entry also
 * decides whether barcode scanning is offered. A scan looks up the student by the scanned value
 * and posts one present-attendance record. The AuthResponse loaded at start supplies both the
 * tenant filter and the recording staff id.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.Students;
using CYRODEX.UI.Components.Interface;
using Allevik.Mobile.Shared.XamlPages.Scanner;
using Allevik.Scoms.Mobile.Components.Component.Generic;
using Allevik.Scoms.Mobile.Config;
using Allevik.Scoms.Mobile.Enum;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CYRODEX.Client.Interface;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Tenant;
using Blazored.LocalStorage;
using NepDate;

namespace Allevik.Scoms.Mobile.Components.Component
{
    public partial class UserProfileComponent : ComponentBase
    {
        [Inject] public NavigationManager NavigationManager { get; set; } = default!;
        [Inject] public IStudentInfoesClient StudentInfoesClient { get; set; } = default!;
        [Inject] public IAttendanceClient AttendanceClient { get; set; } = default!;
        [Inject] public IToastService ToastService { get; set; } = default!;
        [Inject] public ILocalStorageService LocalStorageService { get; set; } = default!;

        /// <summary>
        /// Set once in OnInitializedAsync from the "orgnInfo" storage item. When it is null, InBy
        /// falls back to 0 and the tenant check in the filter is false, so only production entries
        /// remain.
        /// </summary>
        private DtosForOrgnAuthResponse? AuthResponse { get; set; }
        private List<DtoForSubMenus> SubMenus { get; set; } = [];
        private bool ShowSpinner { get; set; }
        /// <summary>
        /// Starts true, so scanning is offered until initialization finishes; it is then cleared
        /// when the attendance-submit submenu lookup returns null.
        /// </summary>
        private bool EnableQrScan { get; set; } = true;
        /// <summary>
        /// Set only after a scanned value passes the blank check, and reset in the finally block of
        /// SubmitAttendanceAsync.
        /// </summary>
        public bool ShowAttendanceSpinner { get; set; } = false;

        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

                var academicAppUrl = MenuService.GetApplicationUrl("academic");

                var academicSubmissionUrl = MenuService.GetMainMenuUrl("academic", "submitData");
                var academicSubmissionMenus = MenuService.GetSubMenus(academicAppUrl, academicSubmissionUrl);

                var academicLessonPlanUrl = MenuService.GetMainMenuUrl("academic", "lessonPlans");
                var academicLessonPlanMenus = MenuService.GetSubMenus(academicAppUrl, academicLessonPlanUrl);

                var academicHomeworkUrl = MenuService.GetMainMenuUrl("academic", "homework");
                // Homework and attendance are added as single entries found by key, while
                // submission and lesson plans come in as whole submenu lists.
                var academicHomeworkSubmenuId = MenuService.GetSubMenuIdFromKey("academic", "homework", "homeworkComponent");
                var academicHomeworkSubmenu = MenuService.GetSubMenu(academicAppUrl,
                    academicHomeworkUrl, academicHomeworkSubmenuId);

                var studentsAppUrl = MenuService.GetApplicationUrl("students");
                var studentAttendanceUrl = MenuService.GetMainMenuUrl("students", "studentAttendance");
                var submitAttendanceSubmenuId = MenuService.GetSubMenuIdFromKey("students", "studentAttendance", "studentSubmitAttendace");
                var studentAttendanceSubmenu = MenuService.GetSubMenu(studentsAppUrl, studentAttendanceUrl, submitAttendanceSubmenuId);

                // The attendance entry doubles as the permission check for scanning: if it is
                // absent, the scan action is switched off.
                EnableQrScan = studentAttendanceSubmenu != null;

                var hrAppUrl = MenuService.GetApplicationUrl("hr");
                var staffProfileUrl = MenuService.GetMainMenuUrl("hr", "staffProfile");
                // Drops entries whose DisplayName is "settings" or "fund allowance" in any letter
                // case. The null-conditional call keeps the result null when no staff-profile list
                // comes back.
                var staffProfileSubMenus = MenuService.GetSubMenus(hrAppUrl, staffProfileUrl)
                    ?.Where(menu => !string.Equals(menu.DisplayName, "settings", StringComparison.OrdinalIgnoreCase)
                           && !string.Equals(menu.DisplayName, "fund allowance", StringComparison.OrdinalIgnoreCase)).ToList();

                SubMenus = staffProfileSubMenus ?? new List<DtoForSubMenus>();
                // When the staff profile lookup returns null, SubMenus starts empty and the
                // items below are still added.
                if (academicSubmissionMenus != null && academicSubmissionMenus.Any())
                    SubMenus?.AddRange(
                        academicSubmissionMenus.Where(x => x.Key is "marksEntry" or "evaluationEntry" or "examAttendanceEntry"));

                if (academicHomeworkSubmenu != null)
                {
                    SubMenus?.Add(academicHomeworkSubmenu);
                }

                if (studentAttendanceSubmenu != null)
                {
                    SubMenus?.Add(studentAttendanceSubmenu);
                }
                // Unlike the submission menus, every lesson-plan entry is added unfiltered; each
                // is routed to LessonPlans by the switch.
                if (academicLessonPlanMenus != null && academicLessonPlanMenus.Any())
                    SubMenus?.AddRange(academicLessonPlanMenus);

                // Non-production entries survive only when the organisation id equals the
                // configured dev tenant id. For example, a Production entry is always kept, and
                // any other entry for an unrelated OrgnId is removed. If the config value is not a
                // valid Guid, Guid.Parse throws while ToList runs. The catch then shows the error
                // and SubMenus keeps the unfiltered list.
                SubMenus = SubMenus?.Where(x => x.PublishMode is PublishMode.Production || 
                                                Guid.Parse(ScomsConfig.DevTenantId) == AuthResponse?.OrgnId).ToList();
            }


            catch (Exception ex)
            {
                // Any failure above is shown as a toast; SubMenus keeps whatever was last assigned
                // to it, which is the empty initial list if the failure came first.
                ToastService.ShowError(ex.Message);

            }
            finally
            {
                ShowSpinner = false;
            }
        }

        /// <summary>
        /// Interpolates the values directly, so a null id or name leaves an empty path segment.
        /// </summary>
        private void NavigateToStudentProfile(int? studentId, string? studentName, short officeId)
        {
            NavigationManager.NavigateTo($"/action/{studentId}/{studentName}/{officeId}");
        }

        /// <summary>
        /// The three academic submission keys are checked first with ordinal, case-sensitive
        /// matching. Each builds its route from the academic submitData menu URL and differs only
        /// in the page prefix. Every other key falls through to the switch.
        /// </summary>
        private void RedirectToSubMenu(DtoForSubMenus subMenu)
        {
            if (string.Equals(subMenu.Key, "evaluationEntry", StringComparison.Ordinal))
            {
                var applicationUrl = MenuService.GetApplicationUrl("academic");
                var mainMenuUrl = MenuService.GetMainMenuUrl("academic", "submitData");
                NavigateToSubMenu(applicationUrl, mainMenuUrl, subMenu.SubMenuId, "EvaluationEntry");
                return;
            }
            if (string.Equals(subMenu.Key, "examAttendanceEntry", StringComparison.Ordinal))
            {
                var applicationUrl = MenuService.GetApplicationUrl("academic");
                var mainMenuUrl = MenuService.GetMainMenuUrl("academic", "submitData");
                NavigateToSubMenu(applicationUrl, mainMenuUrl, subMenu.SubMenuId, "ExamAttendance");
                return;
            }
            if (string.Equals(subMenu.Key, "marksEntry", StringComparison.Ordinal))
            {
                var applicationUrl = MenuService.GetApplicationUrl("academic");
                var mainMenuUrl = MenuService.GetMainMenuUrl("academic", "submitData");
                NavigateToSubMenu(applicationUrl, mainMenuUrl, subMenu.SubMenuId, "MarksEntry");
                return;
            }

            switch (subMenu.Key)
            {
                case "studentSubmitAttendace":
                    {
                        var applicationUrl = MenuService.GetApplicationUrl("students");
                        // Here the main-menu URL is lowercased, as it is for homework; the
                        // submission routes above keep the original case.
                        var mainMenuUrl = MenuService.GetMainMenuUrl("students", "studentAttendance").ToLower();
                        NavigateToSubMenu(applicationUrl, mainMenuUrl, subMenu.SubMenuId, "AttendanceEntry");
                        break;
                    }
                case "homeworkComponent":
                    {
                        var applicationUrl = MenuService.GetApplicationUrl("academic");
                        var mainMenuUrl = MenuService.GetMainMenuUrl("academic", "homework").ToLower();
                        NavigateToSubMenu(applicationUrl, mainMenuUrl, subMenu.SubMenuId, "Homework");
                        break;
                    }

                // Lesson-plan entries bypass NavigateToSubMenu and go to a relative LessonPlans
                // route keyed by the submenu id alone.
                case  "dailyLessonPlans" or  "yearlyLessonPlans" or "terminalLessonPlans":
                {
                    NavigationManager.NavigateTo($"LessonPlans/{subMenu.SubMenuId}");
                    break;
                }

                // Everything else, including the remaining staff-profile entries, opens the
                // generic staff submenu details page.
                default:
                    RenderSelectedSubMenu(subMenu.SubMenuId);
                    break;
            }
        }

        /// <summary>
        /// Looks up the gpsTracker id on every call. Only that submenu uses forceLoad, which makes
        /// the browser load the URL fully instead of using in-app routing.
        /// </summary>
        private void RenderSelectedSubMenu(Guid? submenuId)
        {
            var gpsTrackerSubmenuId = MenuService.GetSubMenuIdFromKey("hr", "staffProfile", "gpsTracker");
            
            NavigationManager.NavigateTo($"/submenudetailsstaff/{submenuId}", forceLoad: submenuId == gpsTrackerSubmenuId);
        }

        /// <summary>
        /// The parts are joined with no separator added, apart from the slash before the id. For
        /// example, baseUrl "Homework", applicationUrl "/a" and mainMenuUrl "/b" give
        /// "Homework/a/b/{id}", so any other slashes must already be in the URL strings.
        /// </summary>
        private void NavigateToSubMenu(string applicationUrl, string mainMenuUrl, Guid subMenuId, string baseUrl)
        {
            NavigationManager.NavigateTo($"{baseUrl}{applicationUrl}{mainMenuUrl}/{subMenuId.ToString()}");
        }

        private async Task OnQrScanAsync()
        {
            // The flags are OR-combined, so both EAN-13 and Code 128 barcodes are accepted.
            var scanner = new Scanner(ZXing.Net.Maui.BarcodeFormat.Ean13 | ZXing.Net.Maui.BarcodeFormat.Code128);
            var barCodes = await scanner.StartScanningAsync().ConfigureAwait(false);
            // Only the first detected code is used; if the scan returns none, nothing is submitted
            // and no message is shown.
            var barCode = barCodes.FirstOrDefault();

            if (barCode == null)
            {
                return;
            }

            await SubmitAttendanceAsync(barCode).ConfigureAwait(false);
        }

        async Task SubmitAttendanceAsync(ZXing.Net.Maui.BarcodeResult result)
        {
            try
            {
                var scannedValue = result.Value;
                // A blank value is rejected before the spinner starts or any service call is made.
                if (string.IsNullOrWhiteSpace(scannedValue))
                {
                    ToastService.ShowError("Invalid Bar code");
                    return;
                }
                ShowAttendanceSpinner = true;
               // The raw scanned text is the lookup key for the student.
               var  studentInfo = await StudentInfoesClient.GetStudentInfoAsync(scannedValue).ConfigureAwait(false);
                // Attendance
               var dtoForAttendances = new List<DtoForAttendance>
                {
                    new()
                    {
                        // The record is stamped with the current UTC time as HH:mm:ss, in 24-hour
                        // form such as 14:05:09, and with today's Nepali calendar date. ClassId
                        // comes from the first student detail, or 0 if there is none. InBy is the
                        // logged-in staff id, or 0.
                        StudentID = Convert.ToInt32(studentInfo.StudentID),
                        InTime = DateTime.UtcNow.ToString("HH:mm:ss"),
                        InBy = AuthResponse?.EmployeeInfo?.StaffId ?? 0,
                        Status = AttendanceStatusType.Present,
                        BsDate = NepaliDate.Now.ToString(),
                        ClassId = studentInfo?.StudentDetails?.FirstOrDefault()?.ClassId ?? 0,
                        OfficeId = ScomsConfig.OfficeId,
                        YearId = ScomsConfig.UserYear,
                        Remarks = "Present"
                    }
                };
                // The whole list, here one record, is sent in one call; when it is not successful,
                // the server's message is shown instead of the success toast.
                var submitResult = await AttendanceClient.StudentsInAttendance(dtoForAttendances).ConfigureAwait(false);
                if (!submitResult.IsSuccess)
                {
                    ToastService.ShowError(submitResult.Message);
                    return;
                }
                ToastService.ShowSuccess("Attendance submitted successfully");
            }
            catch (Exception)
            {
                // Any exception from the lookup, the conversion or the submit call is reduced to
                // this generic message; the finally block then clears the spinner in every case.
                ToastService.ShowError("Error occurred while submitting attendance");
            }
            finally
            {
                ShowAttendanceSpinner = false;
        
            }
        }
    }
}
