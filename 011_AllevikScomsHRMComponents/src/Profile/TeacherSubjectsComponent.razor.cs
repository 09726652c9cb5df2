/*
 * Loads the subject list for one employee so a grid can show it. On initialization it resolves the
 * sub-menu from the application and menu URLs, then awaits a refresh that fetches the list with
 * the configured office id and user year. Both steps set ShowSpinner while working, send HTTP
 * failures to a shared handler and other errors to an error toast, and clear the spinner
 * afterwards.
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
using System.Net.Http;
namespace Allevik.Scoms.HRM.Components.Profile
{
    public partial class TeacherSubjectsComponent : ComponentBase
    {
        [Inject]
        public IEmployeeInfoClient EmployeeInfoClient { get; set; } = default!;
        [Inject]
        public IToastService ToastService { get; set; } = default!;
        [Parameter]
        public int EmployeeId { get; set; }
        [Parameter]
        public int ListViewPageSize { get; set; } = 3;
        [Parameter]
        public Guid SubMenuId { get; set; }
        [Parameter]
        public string ApplicationUrl { get; set; } = string.Empty;
        [Parameter]
        public string MenuUrl { get; set; } = string.Empty;
        [Parameter]
        public bool ShowStaticActionsOnly { get; set; }
        public bool ShowSpinner { get; set; }
        /// <summary>
        /// Stays null until a fetch succeeds, and remains null if it fails.
        /// </summary>
        public List<DtoForTeacherSubject>? TeacherSubjects { get; set; }
        public ScomsGrid<DtoForTeacherSubject> TeacherSubjectsGrid { get; set; } = default!;
        public DtoForSubMenus SubMenu { get; set; } = default!;
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                // Both segments get a leading slash, so an empty MenuUrl is passed as "/".
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);


                await RefreshTeacherSubjectsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException htrex)
            {
                HandleException.HttpRequestException(htrex, ToastService);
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
        private async Task RefreshTeacherSubjectsAsync()
        {

            try
            {
                ShowSpinner = true;
                // The cast keeps only 16 bits, so an EmployeeId of 40000 is sent as -25536.
                TeacherSubjects = await EmployeeInfoClient.GetTeacherSubjectsAsync((short)EmployeeId, ScomsConfig.OfficeId, ScomsConfig.UserYear).ConfigureAwait(false);
            }
            catch (HttpRequestException htrex)
            {
                HandleException.HttpRequestException(htrex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowSpinner = false;
                // After ConfigureAwait(false) the code may not be on the renderer's context, so
                // InvokeAsync dispatches the re-render that shows the list and the cleared
                // spinner.
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);

            }

        }
    }
}
