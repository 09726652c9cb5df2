/*
 * Shows the bulk-modification grid in a read-only details mode by rendering
 * StudentBulkModificationComponent with fixed parameters and a toolbar of buttons built from the
 * sub-menu's actions. A reference to the rendered child is captured so the private export, ID-card
 * and refresh methods can forward to it. Each button's click and disabled state are resolved by
 * ActionService from the action's Function and Method names.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Shared.Dtos.Auth;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Students.Components.Setup
{
    public class StudentsDetailsComponent : ComponentBase
    {
        #region Parameter
        [Parameter]
        public Guid SubMenuId { get; set; }

        [Parameter]
        public string ApplicationUrl { get; set; }

        [Parameter]
        public string MenuUrl { get; set; }
        #endregion Parameter

        #region Properties
        public DtoForSubMenus SubMenu { get; set; }
        /// <summary>
        /// Set only by the reference capture during rendering; it stays null until the child has
        /// rendered.
        /// </summary>
        public StudentBulkModificationComponent StudentBulkModificationComponent { get; set; }

        #endregion Properties
        protected override void OnInitialized()
        {
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
        }

        #region Method

        /// <summary>
        /// These forwarders require the captured child reference and fail with a null reference if
        /// called before the first render completes.
        /// </summary>
        private async Task RefreshStudentInfoesAsync()
            => await StudentBulkModificationComponent.RefreshStudentInfoesAsync().ConfigureAwait(false);

        private async Task GenerateIdCardsAsync()
            => await StudentBulkModificationComponent.GenerateIdCardsAsync().ConfigureAwait(false);

        private async Task ExportToPdfAsync()
            => await StudentBulkModificationComponent.ExportToPdfAsync().ConfigureAwait(false);

        private async Task ExportToExcelAsync()
            => await StudentBulkModificationComponent.ExportToExcelAsync().ConfigureAwait(false);

        private bool DisableExportButton() => StudentBulkModificationComponent.DisableExportButton();
        #endregion

        #region Render
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<StudentBulkModificationComponent>(0);
            // These fixed values switch the child into its details mode: no action column, no
            // parent editing, no report printing and editing disabled.
            builder.AddComponentParameter(1, "ShowActionColumn", false);
            builder.AddComponentParameter(2, "PrintReportInterface", false);
            builder.AddComponentParameter(3, "IsStudentDetailsComponent", true);
            builder.AddComponentParameter(4, "ShowParentEditInActionColumn", false);
            builder.AddComponentParameter(5, "DisableEdit", true);
            builder.AddAttribute(6, "ActionsTemplate", (RenderFragment)(actionsBuilder =>
            {
                // A missing sub-menu or action list yields an empty toolbar instead of an
                // exception.
                foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
                {
                    // Sequence numbers stay constant inside the loop, so every button shares the
                    // same numbers, as Blazor's render-tree diffing expects.
                    actionsBuilder.OpenComponent<ScomsButton>(7);
                    actionsBuilder.AddComponentParameter(8, "Title", action.Title);
                    actionsBuilder.AddComponentParameter(9, "ButtonClass", action.ButtonClass);
                    actionsBuilder.AddComponentParameter(10, "TooltipPosition", TooltipPosition.Bottom);
                    actionsBuilder.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                    // The disabled state is computed while rendering, so it updates only when this
                    // component re-renders.
                    actionsBuilder.AddComponentParameter(12, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                    actionsBuilder.AddAttribute(13, "ChildContent", (RenderFragment)(contentBuilder =>
                    {
                        contentBuilder.OpenElement(14, "i");
                        contentBuilder.AddAttribute(15, "class", action?.Icon);
                        contentBuilder.CloseElement();
                    }));
                    actionsBuilder.CloseComponent();
                }
            }));
            // Stores the rendered child instance so the forwarding methods above can call it.
            builder.AddComponentReferenceCapture(16, value => StudentBulkModificationComponent = (StudentBulkModificationComponent)value);
            builder.CloseComponent();
        }
        #endregion
    }
}
