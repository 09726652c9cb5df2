/*
 * Loads the signed-in user's notifications once the component starts and shows them as clickable
 * cards, with a spinner while loading. The user is identified by the organisation auth response
 * stored in browser local storage. ShowSpinner, Notifications, NoticeIdForDetails and
 * ShowNoticeDetails hold the state that BuildRenderTree reads. Clicking a card of Notice type
 * stores its RefId, opens NoticeDetailsComponent and sends an update for that notification in the
 * background. PDF export requests from the details view are passed on to the parent's OnPdfExport.
 */
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.Notification;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using CYRODEX.Shared.Dtos.Auth;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Components.Spinner;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Shared.Validation;
using Blazored.LocalStorage;
using System.Linq;
using System.Net.Http;

namespace Allevik.Scoms.Utilities.Components.Notices
{
    public class FeedComponent:ComponentBase
    {
        [Inject]
        public INotificationsClient NotificationsClient { get; set; }
        [Inject]    
        public IToastService ToastService { get; set; }
        [Inject]
        public ILocalStorageService LocalStorageService { get; set; }
        [Inject]
        public IAuthService AuthService { get; set; }
        [Parameter]
        public Func<string, Task> OnPdfExport { get; set; }
        [Parameter]
        public string ThemeColor { get; set; } = ScomsConfig.ColorPalette.Primary;
        public List<DtoForNotifications> Notifications { get; set; }
        public DtosForOrgnAuthResponse AuthResponse { get; set; }
        public bool ShowSpinner { get; set; }
        public int NoticeIdForDetails { get; set; }
        public bool ShowNoticeDetails { get; set; }
        /// <summary>
        /// The spinner is set before the first await, so the first render shows it, and the finally
        /// block clears it on success or failure. If loading fails, Notifications stays null and no
        /// cards are drawn.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner= true;
                // If nothing is stored under the key, AuthResponse is null and both ids fall back
                // to 0 below.
                AuthResponse=await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                // A parent has no staff id and a staff member no parent id: the missing one is
                // sent as 0.
                Notifications = await NotificationsClient.GetUserNotificationsAsync(AuthResponse?.ParentId ?? 0,AuthResponse?.EmployeeInfo?.StaffId ?? 0).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService, AuthService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowSpinner= false;
            }
        }
        /// <summary>
        /// Only Notice-type notifications open the details view; other types and a null
        /// notification do nothing.
        /// </summary>
        void NotificationDetails(DtoForNotifications notification)
        {
            try
            {
                if(notification?.NotificationType== CYRODEX.Shared.Enum.NotificationTypes.Notice)
                {
                    NoticeIdForDetails = notification.RefId;
                    ShowNoticeDetails = true;
                    // The update is not awaited, so the handler returns at once and the details
                    // view renders without waiting for the server.
                    Task.Run(async() =>
                    {
                        await NotificationsClient.UpdateNotificationAsync(notification.NotificationID).ConfigureAwait(false);
                    });
                }
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService, AuthService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
           
        }
        /// <summary>
        /// Does nothing when the parent supplied no OnPdfExport; an exception from the parent's
        /// handler is shown as a toast instead of reaching the details component.
        /// </summary>
        private async Task OnNoticeDetailsPdfExportAsync(string pdfUrl)
        {
            try
            {
                if (OnPdfExport != null)
                {
                    await OnPdfExport(pdfUrl).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
        }
        /// <summary>
        /// The spinner and the card list exclude each other. The details component is added after
        /// them whenever ShowNoticeDetails is true, whatever the list state.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            if (ShowSpinner)
            {
                __builder.OpenComponent<ScomsSpinner>(0);
                __builder.CloseComponent();
            }
            else if (Notifications?.Any() == true)
            {
                // Every card reuses sequence numbers 1 to 19, since the loop is a single block of
                // source.
                foreach (var notification in Notifications)
                {
                    __builder.OpenElement(1, "div");
                    __builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NotificationDetails(notification)));
                    // Unviewed notifications get a grey background. Viewed ones get an empty
                    // colour value, which leaves the background unset.
                    __builder.AddAttribute(3, "style", "cursor: pointer; background-color: " + (notification.IsViewd ? "" : "#e0e0e0"));
                    __builder.OpenElement(4, "div");
                    __builder.AddAttribute(5, "class", "text-black d-flex px-2 py-3 gap-3 rounded-2 mb-2");
                    __builder.AddAttribute(6, "style", "border: 1px solid #e0e0e0; box-shadow: rgba(0, 0, 0, 0.15) 1.95px 1.95px 2.6px;");
                    __builder.OpenElement(7, "div");
                    __builder.AddAttribute(8, "class", " d-flex align-items-center justify-content-center");
                    __builder.OpenElement(9, "div");
                    // The icon circle uses ThemeColor, which defaults to the primary palette
                    // colour when the parent passes none.
                    __builder.AddAttribute(10, "style", "width: 50px; height: 50px; background-color: " + ThemeColor);
                    __builder.AddAttribute(11, "class", "d-flex align-items-center justify-content-center text-white rounded-circle p-2");
                    __builder.AddMarkupContent(12, "<i class=\"fas fa-bullhorn\"></i>");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(13, "\n                    ");
                    __builder.OpenElement(14, "div");
                    __builder.OpenElement(15, "h6");
                    __builder.AddContent(16, notification?.NotificationDetail);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(17, "\n                        ");
                    __builder.OpenElement(18, "p");
                    // CreatedDateTime is treated as UTC, converted to local time, and then
                    // formatted by TimeCalculation.
                    __builder.AddContent(19, DateTimeHelper.TimeCalculation(TimeZoneHelper.GetLocalTimeFromUtc(notification.CreatedDateTime)));
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
            }
            if (ShowNoticeDetails)
            {
                __builder.OpenComponent<NoticeDetailsComponent>(20);
                __builder.AddComponentParameter(21, "OnPdfExport", new Func<string, Task>(OnNoticeDetailsPdfExportAsync));
                __builder.AddComponentParameter(22, "NoticeId", NoticeIdForDetails);
                // Closing only clears the flag. The callback targets this component, so it
                // re-renders and the details component is dropped from the tree.
                __builder.AddComponentParameter(23, "OnClose", EventCallback.Factory.Create<bool>(this, () => ShowNoticeDetails = false));
                __builder.AddComponentParameter(24, "ThemeColor", ThemeColor);
                __builder.CloseComponent();
            }
        }
    }
}
