/*
 * Shows attendance for one class and section over a Nepali date range, with export to PDF and
 * Excel. On start it reads office details from local storage. It then loads classes and sections
 * together, keeps the classes matching the office type, selects the first class and that class's
 * first section, and loads attendance. Changes to class, section or date range update the
 * selection, and all of them go through RefreshAttendanceAsync, which queries the attendance
 * client and works out percentages. The export methods build an ExportDto from the grid's sorted
 * rows, labelled with the names of the current class and section.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.Dynamic;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.UI.Components.Interface;
using NepDate;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.Attendance
{
    public partial class ExamAttendanceReportComponent : DynamicMenuComponent
    {
        [Inject] public IExportService ExportService { get; set; }
        [Inject] public ISchoolAttendanceClient SchoolAttendanceClient { get; set; }
        [Inject] public IToastService ToastService { get; set; }
        [Inject] public IMasterDataService MasterDataService { get; set; }

        /// <summary>
        /// By default the range runs from the first day of the current Nepali month to today. These
        /// strings are passed unchanged to the attendance query.
        /// </summary>
        private string FromDate { get; set; } = StringHelper.FirstDateOfCurrentMonthInNepali().ToString();
        private string ToDate { get; set; } = NepaliDate.Now.ToString();
        private List<DtoForStudentClasses> Classes { get; set; }
        private List<DtoForStudentSection> Sections { get; set; }
        /// <summary>
        /// The sections that belong to ClassId. This list is rebuilt whenever the class changes.
        /// </summary>
        private List<DtoForStudentSection> FilteredSections { get; set; }
        private List<DtoForSchoolAttendance> Attendances { get; set; }
        private ScomsGridView<DtoForSchoolAttendance> AttendancesGridView { get; set; }
        private DtoForOfficeDetail OfficeDetail { get; set; }
        /// <summary>
        /// This stays 0 when no class is available, and the 0 is still sent in the attendance
        /// query.
        /// </summary>
        private short ClassId { get; set; }
        private short SectionId { get; set; }
        private bool ShowSpinner { get; set; } = false;

        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                // The base initialization is awaited before the office details are read.
                await base.OnInitializedAsync().ConfigureAwait(false);
                OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);

                // Ekatai fetch grag
                var classesTask = MasterDataService.GetClassesAsync();
                var sectionsTask = MasterDataService.GetSectionsAsync();

                // Both requests run at once. WhenAll rethrows a failure from either task, so the
                // catch blocks below handle it, and reading .Result afterwards does not block
                // because both tasks are already complete.
                await Task.WhenAll(classesTask, sectionsTask).ConfigureAwait(false);

                var classesResult = classesTask.Result;
                Sections = sectionsTask.Result;


                // Only classes whose TypeId equals the office's TypeId, cast to int, can be
                // selected.
                Classes = classesResult
                                .Where(x => x.TypeId == (int)OfficeDetail.TypeId)
                                .ToList();

                // The first matching class is the default; with no match, the id falls back to 0.
                ClassId = Classes.FirstOrDefault()?.ClassId ?? 0;

                FilteredSections = Sections
                                    .Where(x => x.ClassID == ClassId)
                                    .ToList();

                SectionId = FilteredSections.FirstOrDefault()?.SectionID ?? 0;


                // The first load uses the default range and selection set above.
                await RefreshAttendanceAsync().ConfigureAwait(false);

            }
            catch (HttpRequestException ex)
            {
                // HTTP failures go to the shared handler, while any other error shows its message
                // as a toast.
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowSpinner = false;
            }
        }

        private async Task OnClassChangedAsync(short classId)
        {
            try
            {
                ClassId = classId;
                // The section is reset to the new class's first section, so a section left over
                // from the previous class is not queried.
                FilteredSections = Sections.Where(x => x.ClassID == ClassId).ToList();
                SectionId = FilteredSections.FirstOrDefault()?.SectionID ?? 0;

                await RefreshAttendanceAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
        }

        private async Task OnSectionChangedAsync(short sectionId)
        {
            try
            {
                SectionId = sectionId;
                await RefreshAttendanceAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
        }

        private async Task RefreshAttendanceAsync()
        {
            try
            {
                ShowSpinner = true;
                // The office and the year come from ScomsConfig rather than from this component's
                // state.
                Attendances = await SchoolAttendanceClient
                    .GetSchoolAttendanceAsync(FromDate, ToDate, ClassId, ScomsConfig.OfficeId, ScomsConfig.UserYear, SectionId)
                    .ConfigureAwait(false);

                // A percentage is computed only when both the school days and the present days are
                // positive. Rows with zero present days keep the Percentage value the client
                // returned. For example, 17 present days out of 22 gives 17 / 22 * 100 =
                // 77.2727..., which rounds to 77.27.
                Attendances.ForEach(x =>
                {
                    if (x != null && x.SchoolDays > 0 && x.PresentDays > 0)
                    {
                        x.Percentage = Math.Round((decimal)x.PresentDays / (decimal)x.SchoolDays * 100, 2);
                    }
                });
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
            }
        }

        private ExportDto<DtoForSchoolAttendance> PrepareExportGridData()
        {
            return new ExportDto<DtoForSchoolAttendance>
            {
                Data = AttendancesGridView.SortedDataSource.ToList(),
                Columns = AttendancesGridView.GetExportColumns(),
                Note = $"Exam Attendance Report - {Classes.FirstOrDefault(x => x.ClassId == ClassId)?.ClassName} {Sections.FirstOrDefault(x => x.SectionID == SectionId)?.SectionName}",
                FileName = $"Exam_Attendance_Report_{Classes.FirstOrDefault(x => x.ClassId == ClassId)?.ClassName}_{Sections.FirstOrDefault(x => x.SectionID == SectionId)?.SectionName}"
            };
        }

        private async Task ExportToPdfAsync()
        {
            var exportData = PrepareExportGridData();
            await ExportService.ExportToPdfAsync(exportData).ConfigureAwait(false);

        }

        private async Task ExportToExcelAsync()
        {
            var exportData = PrepareExportGridData();
            await ExportService.ExportToExcelAsync(exportData).ConfigureAwait(false);

        }
        private bool DisableExportBtn()
        {
            // Export stays disabled until the grid reference exists and its sorted source has at
            // least one row.
            return AttendancesGridView?.SortedDataSource?.Any() != true;
        }

        private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
        {
            // This handler has no try/catch of its own, because RefreshAttendanceAsync catches and
            // reports its own errors.
            FromDate = dateRange.FromDate;
            ToDate = dateRange.ToDate;
            await RefreshAttendanceAsync().ConfigureAwait(false);
        }
    }
}
