/*
 * Holds this component's list page size, mobile grid, sort state and active tab, and adds helpers
 * that read organisation and office details from browser local storage. The predicates match
 * classes, sections and group types against the filter's class or the office type, so
 * TerminalLessonPlanFilter and OfficeDetail must be set before they run.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Students.Academic;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.StringHelper;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using static Allevik.Scoms.Shared.Components.Grid.ScomsGridView<CYRODEX.Shared.Dtos.Students.Academic.DtoForTerminalLessonPlan>;

namespace Allevik.Scoms.Documentation.Components.LessonPlans
{
    public partial class TerminalLessonPlansComponent : ComponentBase
    {
        [Parameter]
        public int ListViewPageSize { get; set; } = 10;
        /// <summary>
        /// The grid is created up front only on mobile devices; otherwise it starts as null.
        /// </summary>
        private ScomsGridView<DtoForTerminalLessonPlan>? TerminalLessonPlansGridView { get; set; } = ScomsConfig.IsMobileDevice is true ? new ScomsGridView<DtoForTerminalLessonPlan>() : null!;

        private GridSort GridSort = new GridSort();
        /// <summary>
        /// The lesson tab is the one shown first.
        /// </summary>
        private string _activeTabId = LessonTabId;

        private async Task<DtosForOrgnAuthResponse?> GetResponseData() => await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
        private async Task<DtoForOfficeDetail?> GetOfficeData() => await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
        /// <summary>
        /// OfficeDetail is dereferenced without a check, so this throws if it is still null.
        /// </summary>
        private bool IsOfOfficeType(DtoForStudentClasses x) => x.TypeId == (int)OfficeDetail!.TypeId;
        private bool IsSectionOfFilterClass(DtoForStudentSection x) => x.ClassID == TerminalLessonPlanFilter.ClassId;
        private bool IsGroupTypeOfFilterClass(DtoForGroupType x) => x.ClassID == TerminalLessonPlanFilter.ClassId;

        private bool IsFilterClass(DtoForStudentClasses x) => x.ClassId == TerminalLessonPlanFilter.ClassId;
    }
}
