/*
 * Loads a student's library book-flow records and lets a chosen record open in a detail dialog. On
 * start it reads the organisation auth response stored in browser local storage under "orgnInfo"
 * and looks up the sub-menu from the application URL, menu URL and SubMenuId. It then fetches the
 * student's book flows from the book-flow client. HTTP failures go to a shared handler, other
 * errors appear as toast messages, and finally blocks clear the spinner flag.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms.Library;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface.Library;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Students.Components.StudentProfile
{
    public partial class StudentLibraryComponent : ComponentBase
    {
        [Inject]
        public ILocalStorageService LocalStorageService { get; set; }
        [Inject]
        public IBookFlowClient BookFlowClient { get; set; }
        [Inject]
        public IToastService ToastService { get; set; }
        [Parameter]
        public Guid SubMenuId { get; set; }
        [Parameter]
        public string ApplicationUrl { get; set; }
        [Parameter]
        public string MenuUrl { get; set; }
        [Parameter]
        public int StudentId { get; set; }
        [Parameter]
        public StudentInfoDto PdfStudentInfo { get; set; }
        /// <summary>
        /// Defaults to 3 when the parent passes no value.
        /// </summary>
        [Parameter]
        public int ListViewPageSize { get; set; } = 3;
        [Parameter]
        public string Height { get; set; } = "400px";
        [Parameter] public bool ShowStaticActionsOnly { get; set; }
        [Parameter] public bool EnableBookRequestTab { get; set; } = false;
        public DtoForSubMenus SubMenu { get; set; }
        public bool ShowSpinner { get; set; }
        public List<DtoForBookFlowDashboard> BookFlows { get; set; }
        public ScomsGridView<DtoForBookFlowDashboard> BookFlowsGridView { get; set; }
        public DtoForBookFlowDashboard BookDetail { get; set; }
        public bool ShowBookDetailDialog { get; set; }
        public DtosForOrgnAuthResponse AuthResponse { get; set; }
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                // Because this await does not resume on the captured context, the refresh method
                // re-renders through InvokeAsync rather than by calling StateHasChanged directly.
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                // A leading slash is added to both URLs, so "library" is looked up as "/library".
                SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
                // The refresh sets and clears ShowSpinner on its own, and this method's finally
                // clears it again, so the flag ends false in every case.
                await RefreshBookFlowAsync().ConfigureAwait(false);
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
        private async Task RefreshBookFlowAsync()
        {
            try
            {
                ShowSpinner = true;
                // The lookup uses StudentId as the member id with the Student member type. If the
                // call fails, BookFlows keeps its earlier value, which is null on the first load.
                BookFlows = await BookFlowClient.GetBookFlowsByMemberIdAsync(StudentId, MemberType.Student).
                                                ConfigureAwait(false);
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
                // InvokeAsync runs StateHasChanged on the renderer's dispatcher, so the view shows
                // the cleared spinner and the new rows even after the ConfigureAwait(false)
                // continuations.
                await InvokeAsync(StateHasChanged).
                      ConfigureAwait(false);
            }
        }
        private void ViewBookDetail(DtoForBookFlowDashboard bookDetail)
        {
            // The record is assigned before the flag is raised, so the dialog opens with the
            // chosen row.
            BookDetail = bookDetail;
            ShowBookDetailDialog = true;
        }
    }
}
