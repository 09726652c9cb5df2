/*
 * Backs a Blazor component that resolves its sub-menu once at initialization and hands every
 * refresh, ID-card, export and update action, plus the button-disable checks, to one
 * StudentBulkModificationComponent instance. That property starts as null!, so it must be assigned
 * before any handler runs, or the call throws a NullReferenceException.
 */
using Allevik.Scoms.Shared.Constants;
using CYRODEX.Shared.Dtos.Auth;
using Allevik.Scoms.Shared.Components.Button;
using Microsoft.AspNetCore.Components;
using Allevik.Scoms.Shared.Services;
using CYRODEX.UI.Components.Interface;

namespace Allevik.Scoms.Students.Components.Setup
{
    public partial class RegistrationNoBulkModificationComponent
    {
        [Inject]
        public IToastService ToastService { get; set; } = null!;

        [Parameter]
        public Guid SubMenuId { get; set; }

        [Parameter]
        public string ApplicationUrl { get; set; } = String.Empty;

        [Parameter]
        public string MenuUrl { get; set; } = String.Empty;

        public DtoForSubMenus SubMenu { get; set; } = null!;

        /// <summary>
        /// Target of every forwarding method below; its state alone decides whether the export and
        /// update buttons are disabled.
        /// </summary>
        public StudentBulkModificationComponent StudentBulkModificationComponent { get; set; } = null!;

        protected override void OnInitialized()
        {
            // Both URL parameters get a leading slash, so an ApplicationUrl of "students" is
            // looked up as "/students".
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
        }

        private async Task RefreshStudentInfoesAsync()
        {
            // Nothing runs after this await, so ConfigureAwait(false) leaves no later code off the
            // component's context.
            await StudentBulkModificationComponent.RefreshStudentInfoesAsync().ConfigureAwait(false);
        }

        private async Task GenerateIdCardsAsync()
        {
            await StudentBulkModificationComponent.GenerateIdCardsAsync().ConfigureAwait(false);
        }

        private async Task ExportToPdfAsync()
        {
            await StudentBulkModificationComponent.ExportToPdfAsync().ConfigureAwait(false);
        }

        private async Task ExportToExcelAsync()
        {
            await StudentBulkModificationComponent.ExportToExcelAsync().ConfigureAwait(false);
        }

        private bool DisableExportButton()
        {
            return StudentBulkModificationComponent.DisableExportButton();
        }

        private void OnStudentsUpdate()
        {
            StudentBulkModificationComponent.OnStudentsUpdate();
        }

        public bool DisableUpdateButton()
        {
            return StudentBulkModificationComponent.DisableUpdateButton();
        }
    }
}
