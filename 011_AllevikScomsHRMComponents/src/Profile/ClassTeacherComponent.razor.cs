/*
 * Resolves a sub-menu entry from the application and menu URLs, then loads the class-teacher
 * assignments for one employee in the configured user year. OnInitializedAsync drives the load
 * through RefreshTeacherAssignmentsAsync, and both set and clear ShowSpinner around their work.
 * Failures are reported as toast errors instead of being rethrown.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Shared.Enums;

namespace Allevik.Scoms.HRM.Components.Profile
{
    public partial class ClassTeacherComponent: ComponentBase
    {
        [Inject] public IToastService ToastService { get; set; }
        [Inject] public IAssignmentClient AssignmentClient { get; set; }
        [Parameter] public Guid SubMenuId { get; set; } 
        [Parameter] public string ApplicationUrl { get; set; }
        [Parameter] public string MenuUrl { get; set; }
        [Parameter] public int EmployeeId { get; set; }
        [Parameter] public bool ShowStaticActionsOnly { get; set; } = false;
        public ScomsGrid<DtoForClassTeacherInfo> AssignmentsGrid { get; set; }
        /// <summary>
        /// Stays null until a load succeeds, and is left unchanged if the request throws.
        /// </summary>
        public List<DtoForClassTeacherInfo> ClassTeachers { get; set; }
        public bool ShowSpinner { get; set; }
        public DtoForSubMenus SubMenu { get; set; }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                // Each URL gets a leading "/" before the lookup, so an ApplicationUrl of "hrm" is
                // passed as "/hrm".
                SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
                await RefreshTeacherAssignmentsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                // RefreshTeacherAssignmentsAsync catches its own errors, so these handlers only
                // see exceptions from the sub-menu lookup.
                HandleException.HttpRequestException(e, ToastService);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                ShowSpinner = false;
            }
        }
        private async Task RefreshTeacherAssignmentsAsync()
        {
            try
            {
                try
                {
                    ShowSpinner = true;
                    // EmployeeId is narrowed to short. In C#'s default unchecked context, values
                    // outside -32768..32767 wrap, so 40000 becomes -25536.
                    ClassTeachers = await AssignmentClient.GetTeacherAssignmentAsync(ScomsConfig.UserYear, (short)EmployeeId).ConfigureAwait(false);
                }
                catch (HttpRequestException e)
                {
                    HandleException.HttpRequestException(e, ToastService);
                }
                catch (Exception e)
                {
                    ToastService.ShowError(e.Message);
                }
            }
            finally
            {
                ShowSpinner = false;
                // ConfigureAwait(false) may resume off the renderer's context, so the re-render is
                // dispatched through InvokeAsync.
                await InvokeAsync(() => StateHasChanged()).ConfigureAwait(false);
            }
        }
    }
}
