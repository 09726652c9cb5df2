/*
 * Razor code-behind for a meeting list scoped to one staff member and, when a student is given, to
 * that student's class and section. It splits the list into ongoing and ended meetings and drives
 * dialogs to add, delete, end and join meetings and to view participants. It also links a Zoom
 * account: ConnectZoomAccountAsync sends the browser to an authorization URI, and a later load
 * carrying a code query parameter exchanges it for tokens kept in local storage. The delete flow
 * reads the refresh token back from there. After each change that succeeds, the list is reloaded
 * through RefreshMeetingListAsync, which then re-filters it and re-renders.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Shared;
using CYRODEX.Shared.Conversation;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Meeting;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Interface.Meeting;
using Allevik.Scoms.Shared.Services;
using System.Collections;
using System.Web;

namespace Allevik.Scoms.Utilities.Components.Meeting
{
    public partial class MeetingComponent
    {
        [Inject]
        private JsInteropService? JsInteropService { get; set; }

        [Inject]
        private IToastService ToastService { get; set; } = default!;

        [Inject]
        private NavigationManager NavigationManager { get; set; } = default!;

        [Inject]
        private ILocalStorageService LocalStorageService { get; set; } = default!;

        [Inject]
        private ITokenService TokenService { get; set; } = default!;

        [Inject]
        private IMeetingService MeetingService { get; set; } = default!;

        [Parameter]
        public Guid SubMenuId { get; set; }

        [Parameter]
        public string ApplicationUrl { get; set; } = null!;

        [Parameter]
        public string MenuUrl { get; set; } = null!;

        [Parameter]
        public int StudentId { get; set; }

        [Parameter]
        public short ClassId { get; set; }

        [Parameter]
        public short SectionId { get; set; }

        [Parameter]
        public int StaffId { get; set; }

        [Parameter]
        public bool ShowActions { get; set; }

        [Parameter]
        public bool ShowMeetingActions { get; set; }

        [Parameter]
        public EventCallback<string> NavigateTo { get; set; }

        [Parameter]
        public string MaxHeight { get; set; } = "75vh";

        DtoForTokenResponse TokenResponse { get; set; } = null!;
        DtosForOrgnAuthResponse AuthResponse { get; set; } = null!;
        IEnumerable<DtoForMeeting> MeetingList { get; set; } = [];
        IEnumerable<DtoForMeeting> FilteredMeetingList { get; set; } = [];
        /// <summary>
        /// Id handed to the entry dialog; 0 means a new meeting, as OnAddMeeting passes.
        /// </summary>
        long MeetingId { get; set; }
        long MeetingIdToDelete { get; set; }
        bool GridSpinner { get; set; }
        /// <summary>
        /// Chooses which half of MeetingList is shown: true for ended meetings, false for the rest.
        /// </summary>
        bool IsPastMeeting { get; set; }
        bool ShowMeetingEntryDialog { get; set; }
        bool ShowDeleteMeetingConfirmationDialog { get; set; }
        bool IsDisableDeleteBtn { get; set; }
        string DeletePrimaryBtnText { get; set; } = "Delete";
        bool IsSubscribedZoomAcc { get; set; } = false;
        bool ViewParticipantDialog { get; set; } = false;
        IEnumerable<DtoForMeetingParticipant> MeetingParticipants { get; set; } = [];
        DtoForMeetingParticipant MeetingParticipant { get; set; } = new();
        bool ShowMeetCredentialEntryDialog { get; set; } = false;
        public DtoForSubMenus SubMenu { get; set; } = null!;
        public bool DisableJoinBtn { get; set; } = false;
        public string JoinBtnText { get; set; } = "Join";
        public string StartBtnText { get; set; } = "Start";
        public string EndBtnText { get; set; } = "End";
        /// <summary>
        /// JoinMeetingId and EndMeetingId mark which row's button shows the busy text, since the
        /// button flags are shared by every row.
        /// </summary>
        public long JoinMeetingId { get; set; } = 0;
        public long EndMeetingId { get; set; } = 0;
        public bool DisableEndBtn { get; set; } = false;
        public bool ShowParticipantSpinner { get; set; } = false;

        protected override async Task OnInitializedAsync()
        {
            try
            {
                GridSpinner = true;
                // The submenu is looked up from the application and menu URLs, each given a
                // leading slash, together with SubMenuId.
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                // RefreshMeetingListAsync clears GridSpinner in its own finally, so the spinner is
                // already off before the token exchange below runs.
                await RefreshMeetingListAsync().ConfigureAwait(false);
                var uriParts = new Uri(NavigationManager.Uri);
                var queryParams = HttpUtility.ParseQueryString(uriParts.Query);

                // A non-empty code parameter means the authorization step has returned, so it is
                // exchanged for tokens. A plain page load has no code and skips this step.
                string? authorizationCode = queryParams["code"];

                if (!string.IsNullOrEmpty(authorizationCode))
                {
                    await ExchangeAuthorizationCodeForTokensAsync(authorizationCode).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                GridSpinner = false;
            }
        }

        private async Task RefreshMeetingListAsync()
        {
            try
            {
                GridSpinner = true;
                // The result is narrowed and filtered before the grid sees it, so
                // FilteredMeetingList is replaced only once per reload.
                MeetingList = await MeetingService.GetMeetingsAsync(StaffId).ConfigureAwait(false);
                // A StudentId of 0 keeps every meeting of the staff member. A positive one keeps
                // only those matching ClassId and SectionId, for example class 5, section 2.
                if (StudentId > 0)
                {
                    MeetingList = MeetingList.Where(m => m.ClassId == ClassId && m.SectionId == SectionId).ToList();
                }
                FilterMeetingList();
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                GridSpinner = false;
                // ConfigureAwait(false) can resume off the renderer's context, so StateHasChanged
                // is marshalled back through InvokeAsync.
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
        }

        private void FilterMeetingList()
        {
            // Each meeting falls into exactly one of the two views, split on IsEnded.
            FilteredMeetingList = IsPastMeeting ? MeetingList.Where(x => x.IsEnded).ToList() : MeetingList.Where(x => !x.IsEnded).ToList();
        }

        private async Task ConnectZoomAccountAsync()
        {
            try
            {
                var authorizationUri = await TokenService.ConnectZoomAccountAsync(StaffId).ConfigureAwait(false);

                // Double quotes are removed so that a value returned as a quoted string becomes a
                // bare URI before navigation.
                authorizationUri = authorizationUri.Replace("\"", "");
                NavigationManager.NavigateTo(authorizationUri);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
        }


        private async Task ExchangeAuthorizationCodeForTokensAsync(string authorizationCode)
        {
            try
            {
                // If the exchange throws, nothing is written, and any tokens stored earlier stay
                // as they were.
                TokenResponse = await TokenService.GetTokenAsync(authorizationCode, StaffId).ConfigureAwait(false);

                await LocalStorageService.SetItemAsStringAsync("AccessToken", TokenResponse.AccessToken);
                await LocalStorageService.SetItemAsStringAsync("RefreshToken", TokenResponse.RefreshToken);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
        }

        private void OnAddMeeting()
        {
            OpenMeetingEntryDialog(0);
        }

        private void OpenMeetingEntryDialog(long meetingId)
        {
            ShowMeetingEntryDialog = true;
            InvokeAsync(StateHasChanged);
            MeetingId = meetingId;
        }

        /// <summary>
        /// Only the id is stored here; the deletion waits for confirmation in
        /// CloseDeleteMeetingConfirmationDialogAsync.
        /// </summary>
        private void OpenDeleteMeetingConfirmationDialog(long meetingId)
        {
            ShowDeleteMeetingConfirmationDialog = true;
            MeetingIdToDelete = meetingId;
        }

        private async Task CloseDeleteMeetingConfirmationDialogAsync(bool status)
        {
            // False means the user cancelled, so the dialog closes without calling the service.
            if (status is false)
            {
                ShowDeleteMeetingConfirmationDialog = false;
                return;
            }
            try
            {
                IsDisableDeleteBtn = true;
                DeletePrimaryBtnText = "Deleting...";
                // The refresh token is the one stored by ExchangeAuthorizationCodeForTokensAsync.
                // If no account was linked, the service receives whatever local storage returns
                // for the missing key.
                var refreshToken = await LocalStorageService.GetItemAsStringAsync("RefreshToken");
                var response = await MeetingService.DeleteMeetingAsync(MeetingIdToDelete, refreshToken, StaffId, IsSubscribedZoomAcc).ConfigureAwait(false);

                // On a failed response the dialog stays open with an error, and the button is
                // still reset by the finally.
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }

                ShowDeleteMeetingConfirmationDialog = false;
                await RefreshMeetingListAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                IsDisableDeleteBtn = false;
                DeletePrimaryBtnText = "Delete";
            }
        }

        private async Task JoinMeetingUrlAsync(string joinMeetingUrl, long meetingId)
        {
            DtoForResponse response = new();
            try
            {
                JoinMeetingId = meetingId;
                DisableJoinBtn = true;
                JoinBtnText = "Joining...";
                StartBtnText = "Starting...";

                // The join is recorded before any navigation. A positive StudentId records the
                // student as participant, otherwise the staff member is recorded as teacher.
                MeetingParticipant = new DtoForMeetingParticipant
                {
                    MeetingId = meetingId,
                    ParticipantId = StudentId > 0 ? StudentId : StaffId,
                    User = StudentId > 0 ? UserType.Student : UserType.Teacher,
                    JoinedAt = DateTime.UtcNow,
                };

                response = await MeetingService.SubmitMeetingParticipantAsync(MeetingParticipant).ConfigureAwait(true);

                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                DisableJoinBtn = false;
                JoinBtnText = "Join";
                StartBtnText = "Start";
            }

            // This step sits after the finally, so the buttons are reset before leaving the page.
            // It runs only when the participant submit reported success.
            if (response.IsSuccess)
            {
                if (ScomsConfig.IsMobileDevice)
                {
                    // A bound NavigateTo callback lets the host handle the URL on mobile. The
                    // early return then skips the list refresh below.
                    if (NavigateTo.HasDelegate)
                    {
                        await NavigateTo.InvokeAsync(joinMeetingUrl).ConfigureAwait(false);
                        return;
                    }
                    NavigationManager.NavigateTo(joinMeetingUrl);
                }
                else
                {
                    // On desktop the meeting opens in a new tab, so this page stays and reloads
                    // its list.
                    await JsInteropService!.RedirectToNewTab(joinMeetingUrl).ConfigureAwait(false);
                }
                await RefreshMeetingListAsync().ConfigureAwait(false);
            }
        }
        private async Task CloseMeetingEntryDialogAsync(bool status)
        {
            if (status is false)
            {
                ShowMeetingEntryDialog = false;
                return;
            }
            // True means the entry dialog saved, so the list is reloaded to show the change.
            ShowMeetingEntryDialog = false;
            await RefreshMeetingListAsync().ConfigureAwait(false);

        }

        private void SelectedFilterMeetingChanged(bool status)
        {
            // Only the in-memory list is re-filtered; no service call is made.
            IsPastMeeting = status;
            FilterMeetingList();
        }
        private async Task OpenViewParticipantsDialog(long meetingId)
        {
            try
            {
                // The dialog opens at once with a spinner, and participants fill in when the load
                // finishes.
                ShowParticipantSpinner = true;
                ViewParticipantDialog = true;
                MeetingParticipants = await MeetingService.GetMeetingParticipantsAsync(meetingId).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally { ShowParticipantSpinner = false; }
        }

        private void CloseViewParticipantDialog(bool status)
        {
            ViewParticipantDialog = false;
        }

        private void OpenMeetCredentialEntryDialog()
        {
            ShowMeetCredentialEntryDialog = true;
        }

        private void MeetCredentialEntryDialogClose(bool status)
        {
            ShowMeetCredentialEntryDialog = false;
        }

        private async Task EndMeetingAsync(long meetingId)
        {
            try
            {
                EndMeetingId = meetingId;
                DisableEndBtn = true;
                EndBtnText = "Ending...";
                // The request carries both the meeting and the staff id. On failure the error is
                // shown and the list is not reloaded.
                var response = await MeetingService.EndMeetingAsync(new()
                {
                    MeetingId = meetingId,
                    StaffId = StaffId,
                }).ConfigureAwait(false);

                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }
                ToastService.ShowSuccess("Meeting ended successfully");
                // Reloading can move the meeting into the ended view once the service reports
                // IsEnded.
                await RefreshMeetingListAsync().ConfigureAwait(false);

            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                DisableEndBtn = false;
                EndBtnText = "End";
            }
        }
    }
}
