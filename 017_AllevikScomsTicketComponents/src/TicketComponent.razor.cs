/*
 * Shows a tenant's support tickets as a filterable grid beside a details panel where the reporter
 * or a mentioned user can add comments. OnInitializedAsync loads the sub menu, the page size, the
 * stored organisation info and the mentionable users, then LoadIssueReportsAsync fetches the
 * ticket list. FilterIssueReportList narrows that list by status and issue type into
 * FilteredIssueReportList, which the grid renders. Clicking a row runs IssueReportDetailsAsync,
 * which loads one ticket and decides EnableCommentEntry; saving a comment goes through
 * ResponseIssueAsync and reloads that ticket. BuildRenderTree builds all markup from the shared
 * flags these methods set, chiefly ShowSpinner, ShowTicketDetails and ShowTicketCreationDialog.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using NepDate.Extensions;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Client.Interface.Notification;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.StringHelper;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Accordion;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Comment;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Menu;
using Allevik.Scoms.Shared.Components.Persona;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface.IssueReport;
using Allevik.Scoms.Shared.Services;
using Ganss.Xss;
using System.Net.Http.Json;

using System.Linq;
using static Allevik.Scoms.Shared.Components.Comment.CYRODEXCommentTextBox;

namespace Allevik.Scoms.Ticket.Components;

/// <summary>
/// Keeps all view state in public properties that BuildRenderTree reads; each handler changes them
/// and the next render reflects the change.
/// </summary>
public class TicketComponent : ComponentBase
{
    /// <summary>
    /// Supplied by the renderer through dependency injection before OnInitializedAsync runs.
    /// </summary>
    [Inject]
    public IEmployeeInfoClient EmployeeInfoClient { get; set; }
    [Inject]
    public IJSRuntime JsRuntime { get; set; }
    [Inject]
    public ILocalStorageService LocalStorageService { get; set; }
    [Inject]
    public IToastService ToastService { get; set; }
    [Inject]
    public IIssueReportClient IssueReportClient { get; set; }
    [Inject]
    public IIssueReportService IssueReportService { get; set; }
    [Inject]
    public IAuthService AuthService { get; set; }

    /// <summary>
    /// Guid.Empty means no issue-type filter; any other value limits the list to tickets of that
    /// type and is also passed on to the ticket form.
    /// </summary>
    [Parameter]
    public Guid TenantIssueType { get; set; }
    /// <summary>
    /// Passed unchanged to TicketFormComponent.
    /// </summary>
    [Parameter]
    public bool DisableIssueDropdown { get; set; }
    /// <summary>
    /// When true, a small MenuComponent is rendered above the tickets.
    /// </summary>
    [Parameter]
    public bool ShowHeaderMenu { get; set; }
    /// <summary>
    /// Together with ApplicationUrl and MenuUrl, picks the sub menu in OnInitializedAsync; a slash
    /// is put in front of each URL before the lookup, so the values are expected without one.
    /// </summary>
    [Parameter]
    public Guid SubMenuId { get; set; }
    [Parameter]
    public string ApplicationUrl { get; set; }
    [Parameter]
    public string MenuUrl { get; set; }
    /// <summary>
    /// Switches to menu-driven mode: header buttons come from SubMenu.Actions, the edit button
    /// needs the Update permission, the filter dropdown is hidden and the outer padding class is
    /// dropped.
    /// </summary>
    [Parameter]
    public bool IsDynamic { get; set; }

    /// <summary>
    /// Built fresh by ResponseIssueAsync for each saved comment.
    /// </summary>
    public DtoForIssueResponse IssueResponse { get; set; }
    /// <summary>
    /// Ticket shown in the details panel; replaced on every row click and after every saved
    /// comment.
    /// </summary>
    public DtoForIssueReport IssueReportDetails { get; set; }
    /// <summary>
    /// Unfiltered list from the last load; FilteredIssueReportList is derived from it and is what
    /// the grid shows.
    /// </summary>
    public List<DtoForIssueReportDash> IssueReportList { get; set; }
    public List<DtoForIssueReportDash> FilteredIssueReportList { get; set; }
    /// <summary>
    /// Organisation info read from local storage under the key orgnInfo; its UserId, StaffId and
    /// names drive every user-specific call.
    /// </summary>
    public DtosForOrgnAuthResponse AuthResponse { get; set; }
    /// <summary>
    /// True while the ticket list loads; the whole two-column layout is replaced by a spinner
    /// during that time.
    /// </summary>
    public bool ShowSpinner { get; set; }
    public bool ShowTicketCreationDialog { get; set; }
    public bool ShowTicketDetailsSpinner { get; set; }
    /// <summary>
    /// Comment text bound two-way to the comment box; the Save and Cancel buttons appear only when
    /// it is not blank.
    /// </summary>
    public string ResponseText { get; set; }
    public ScomsGridView<DtoForIssueReportDash> IssueReportGrid { get; set; }
    /// <summary>
    /// Starts at Resolved, so the grid first lists resolved tickets until the status dropdown
    /// changes it.
    /// </summary>
    public IssueStatus IssueStatus { get; set; } = IssueStatus.Resolved;
    /// <summary>
    /// Empty for a new ticket, otherwise the id of the ticket to edit; handed to
    /// TicketFormComponent.
    /// </summary>
    public string IssueId { get; set; }
    public DtoForSubMenus SubMenu { get; set; }
    /// <summary>
    /// Rows per grid page, measured by the JavaScript function calculatePageSize during start-up.
    /// </summary>
    public int PageSize { get; set; }
    public bool ShowTicketDetailsDialog { get; set; }
    /// <summary>
    /// Lets LoadIssueReportsAsync hide the details panel after a reload while IssueReportDetails
    /// keeps its last value.
    /// </summary>
    public bool ShowTicketDetails { get; set; }
    /// <summary>
    /// Shows Saving... while a comment is being sent and goes back to Save afterwards.
    /// </summary>
    public string SaveCommentBtnText { get; set; } = "Save";
    public bool DisableSaveCommentBtn { get; set; }
    public CYRODEXCommentTextBox CommentTextBox { get; set; }
    /// <summary>
    /// True only when the current user reported the shown ticket or is mentioned in one of its
    /// responses.
    /// </summary>
    public bool EnableCommentEntry { get; set; }
    /// <summary>
    /// Starts at the enum's default value; LoadIssueReportsAsync reads it on every reload, so a
    /// chosen filter survives refreshes.
    /// </summary>
    public TicketFilterType TicketFilterType { get; set; }
    /// <summary>
    /// Role names of the current staff member, loaded again on each list load; Orgn Admin or School
    /// Admin unlocks the All filter.
    /// </summary>
    public List<string> UserRoles { get; set; }

    /// <summary>
    /// Ids picked through @ mentions since the last save; sent with the next comment and then
    /// cleared. OnMentionUserSelected keeps duplicates out.
    /// </summary>
    public List<string> MentionUserIds { get; set; } = new List<string>();
    /// <summary>
    /// Users offered in the mention popup: organisation users first, followed by support users.
    /// </summary>
    public List<MentionUser> MentionUsers { get; set; } = new List<MentionUser>();

    /// <summary>
    /// Runs once when the component starts. A single HttpRequestException from the start-up calls
    /// is retried by running the whole body again; a second one is reported through HandleException
    /// and ends the loop. Any other exception shows a toast and ends without a retry.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Set after the first HTTP failure, so the loop runs at most twice.
        bool hasUnauthorizedRetry = false;
        bool retry = false;

        do
        {
            // Reset on each pass so that only a fresh HTTP failure repeats the loop.
            retry = false;

            try
            {
                // Set before the first await, so the first render shows the spinner instead of the
                // grid, which needs UserRoles and the ticket list.
                ShowSpinner = true;

                // The sub menu supplies the action buttons and permissions read when IsDynamic is
                // true.
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
                // Calculate Page Size
                PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);

                // May be null when nothing is stored; the null-conditional chains below then pass
                // null ids onward.
                AuthResponse = await LocalStorageService.GetItemAsync<CYRODEX.Shared.Dtos.Auth.DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

                // Both lookups are started before either is awaited, so the two requests run at
                // the same time.
                var clientUsersTask = AuthService.GetUserInfoesAsync(AuthResponse?.TenantOfficesProfile?.OrgnId);
                var supportUsersTask = AuthService.GetUserInfoesAsync(ScomsConfig.AllevikTenantId);

                // After WhenAll both tasks have finished, so reading Result below does not block;
                // if either failed, WhenAll throws and the catch blocks take over.
                await Task.WhenAll(clientUsersTask, supportUsersTask).ConfigureAwait(false);

                var clientMentionUsers = clientUsersTask.Result.Select(x => new MentionUser { Id = x.UserId, Username = x.UserFullName }).ToList();
                // Support users carry the label support so the mention list can tell them apart
                // from the tenant's own users. Example: two organisation users and one support
                // user give three entries, with the support one last.
                var supportMentionUsers = supportUsersTask.Result.Select(x => new MentionUser { Id = x.UserId, Username = x.UserFullName, Label = "support" }).ToList();
                MentionUsers = clientMentionUsers.Concat(supportMentionUsers).ToList();

                // LoadIssueReportsAsync handles all of its own failures, so nothing it does
                // triggers the retry here.
                await LoadIssueReportsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException hEx)
            {
                // Second HTTP failure: report it and leave the loop instead of trying again.
                if (hasUnauthorizedRetry)
                {
                    HandleException.HttpRequestException(hEx, ToastService);
                    break;
                }
                // First HTTP failure: ask for one more pass through the whole start-up sequence.
                retry = true;
                hasUnauthorizedRetry = true;
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                // Runs on every pass, including one that is followed by a retry, which turns the
                // spinner on again.
                ShowSpinner = false;
            }
        } while (retry);
    }

    /// <summary>
    /// Reloads the ticket list for the chosen filter, rebuilds the filtered list and hides the
    /// details panel. Errors are shown as toasts and never escape, so callers need no handling of
    /// their own.
    /// </summary>
    private async Task LoadIssueReportsAsync()
    {
        try
        {
            ShowSpinner = true;

            // Needs the stored staff id; .Value on a missing one throws InvalidOperationException,
            // which the general catch shows as a toast.
            UserRoles = await AuthService.GetScomsUserRolesAsync((AuthResponse?.EmployeeInfo?.StaffId).Value).ConfigureAwait(false);

            // The chosen filter decides the list, as TicketFilterTypeChangedAsync loads it; All lists
            // every ticket for an admin and the user's own for anyone else.
            if (TicketFilterType == TicketFilterType.Mentioned)
                IssueReportList = await IssueReportService.GetMentionedUserIssues(AuthResponse?.UserId).ConfigureAwait(false);
            else if (TicketFilterType == TicketFilterType.All && (UserRoles.Contains("Orgn Admin") || UserRoles.Contains("School Admin")))
                IssueReportList = await IssueReportClient.GetIssueReportsAsync().ConfigureAwait(false);
            else
                IssueReportList = await IssueReportClient.GetIssueReportsAsync(AuthResponse?.UserId).ConfigureAwait(false);

            // Recomputes the grid rows from the new list with the current status and issue type.
            FilterIssueReportList();
            // Hides the details panel after every reload; a row click opens it again.
            ShowTicketDetails = false;
        }
        catch (HttpRequestException hEx)
        {
            HandleException.HttpRequestException(hEx, ToastService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            ShowSpinner = false;

            // Not awaited: it queues a re-render on the component's dispatcher so the new list and
            // the hidden spinner appear, whether the call came from start-up, the refresh button
            // or the ticket form.
            InvokeAsync(StateHasChanged);
        }
    }



    #region  ---------------Private Methods-----------------  

    /// <summary>
    /// Keeps tickets whose status equals IssueStatus and, when TenantIssueType is set, whose type
    /// matches as well, with the newest creation date first. Example: three tickets, two Open
    /// created on days 3 and 5 and one Closed, with status Open and no type give two rows, day 5
    /// first.
    /// </summary>
    private void FilterIssueReportList()
    {
        // Guid.Empty means every issue type is shown.
        if (TenantIssueType == Guid.Empty)
        {
            FilteredIssueReportList = IssueReportList.Where(x => x.IssueStatus == IssueStatus)
                                                          .OrderByDescending(x => x.IssueCreatedDate).ToList();
        }
        else
        {
            FilteredIssueReportList = IssueReportList.Where(x => x.IssueStatus == IssueStatus &&
                                                                    x.TenantIssueType == TenantIssueType)
                                                          .OrderByDescending(x => x.IssueCreatedDate).ToList();
        }
    }

    /// <summary>
    /// Only re-filters the list already loaded; nothing is fetched again.
    /// </summary>
    private void IssueStatusChanged(IssueStatus issueStatus)
    {
        IssueStatus = issueStatus;
        FilterIssueReportList();
    }
    /// <summary>
    /// Shows TicketFormComponent; the id tells the form which ticket to edit, and an empty one is
    /// used for adding.
    /// </summary>
    private void OpenTicketCreationDialog(string issueId)
    {
        IssueId = issueId;
        ShowTicketCreationDialog = true;
    }

    /// <summary>
    /// Called by the form's OnClose. false closes the form with no reload; true closes it and
    /// reloads the list so a new or edited ticket appears.
    /// </summary>
    private async Task HandleTicketCreationDialogAsync(bool status)
    {
        if (!status)
        {
            ShowTicketCreationDialog = false;
            return;
        }
        // The form is closed before the reload, so it disappears even if the reload fails.
        ShowTicketCreationDialog = false;

        await LoadIssueReportsAsync().ConfigureAwait(false);

    }

    /// <summary>
    /// Loads one ticket into the details panel and decides whether the current user may comment on
    /// it.
    /// </summary>
    private async Task IssueReportDetailsAsync(string issueId)
    {
        try
        {
            // Both flags are raised first, so the right column shows the spinner while the ticket
            // loads.
            ShowTicketDetails = true;
            ShowTicketDetailsSpinner = true;
            // Drops any half-written comment left from the previously shown ticket.
            ResponseText = string.Empty;
            IssueReportDetails = await IssueReportClient.GetIssueReportAsync(issueId).ConfigureAwait(false);

            // ResponseIssueAsync writes response dates in UTC; this converts them to local time
            // for display. DateTime.ToLocalTime treats a value of unspecified kind as UTC.
            IssueReportDetails.IssueResponse.ForEach(x => x.ResponseDate = x.ResponseDate.ToLocalTime());
            bool isMentioned = IssueReportDetails?.IssueResponse?.Any(x => x.MentionUserIds?.Contains(AuthResponse?.UserId) ?? false) ?? false;
            // Comment entry is enabled for the reporter or for anyone whose id appears in some
            // response's mention list. Example: a user mentioned only in the second of three
            // responses may comment even though someone else reported the ticket.
            EnableCommentEntry = IssueReportDetails?.IssueReporter?.Id == AuthResponse?.UserId || isMentioned;
        }
        catch (Exception e)
        {
            // Any failure, HTTP included, ends in a toast; IssueReportDetails then keeps its
            // previous value.
            ToastService.ShowError(e.Message);
        }
        finally
        {
            ShowTicketDetailsSpinner = false;
        }
    }
    /// <summary>
    /// Saves ResponseText as a response on the shown ticket, then reloads the ticket and empties
    /// the box. The button is disabled and relabelled during the save and restored in finally, even
    /// when the save fails.
    /// </summary>
    private async Task ResponseIssueAsync()
    {
        try
        {
            DisableSaveCommentBtn = true;
            SaveCommentBtnText = "Saving...";

            // ResponseBy is the first and last name joined by a space, the same form
            // GetAlignmentClass compares against; the date is stored in UTC.
            IssueResponse = new DtoForIssueResponse
            {
                IssueId = IssueReportDetails?.Id,
                Response = ResponseText,
                ResponseBy = $"{AuthResponse?.FirstName} {AuthResponse?.LastName}",
                ResponseDate = DateTime.UtcNow,
                MentionUserIds = MentionUserIds
            };

            // Must finish before the reload below, or the new response would be missing from it.
            await IssueReportClient.UpdateIssueResponseAsync(IssueResponse).ConfigureAwait(false);

            // The reload converts the dates to local time again, re-checks EnableCommentEntry and
            // also empties ResponseText.
            await IssueReportDetailsAsync(IssueReportDetails?.Id).ConfigureAwait(false);

            ResponseText = string.Empty;
            // Clears the text shown in the box through the reference captured in BuildRenderTree;
            // that reference is set only once the box has been rendered.
            await CommentTextBox.ClearTextAsync().ConfigureAwait(false);
            // Cleared after the save so the next comment starts with no mentions; on failure the
            // catch skips this line and the ids stay for another attempt.
            MentionUserIds.Clear();
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            DisableSaveCommentBtn = false;
            SaveCommentBtnText = "Save";
        }
    }

    /// <summary>
    /// Returns the classes for a response bubble: ms-auto with the light blue background when
    /// currentResponseBy equals the current user's name, built the same way as in
    /// ResponseIssueAsync, otherwise me-auto with the light orange one.
    /// </summary>
    private string GetAlignmentClass(string currentResponseBy)
    {
        return currentResponseBy == $"{AuthResponse?.FirstName} {AuthResponse?.LastName}" ? "ms-auto light_blue_background" : "me-auto light_orange_background";
    }

    /// <summary>
    /// Maps a row's status to the background colour string the grid uses for that row; any status
    /// not listed gets "#fff".
    /// </summary>
    private static string HandleRowColorProvider(DtoForIssueReportDash issueReport)
    {
        return issueReport.IssueStatus switch
        {
            IssueStatus.Open => "#D6EAF8",
            IssueStatus.Review => "#b0d5ed",
            IssueStatus.Resolved => "#ABEBC6",
            IssueStatus.Closed => "#e2e2e2",
            IssueStatus.Reopen => "#FFEBEB",
            _ => "#fff"
        };
    }

    /// <summary>
    /// Saves on Enter only when the comment is not blank; other keys and blank text do nothing.
    /// </summary>
    private async Task OnKeyDownAsync(KeyboardEventArgs e)
    {
        if (e.Key == "Enter" && !string.IsNullOrWhiteSpace(ResponseText))
        {
            await ResponseIssueAsync().ConfigureAwait(false); // Trigger the button click on Enter key press
        }
    }

    /// <summary>
    /// Opens the form with an empty IssueId.
    /// </summary>
    private void OnAddTicket()
    {
        OpenTicketCreationDialog(string.Empty);
    }

    /// <summary>
    /// Adds a picked mention once; selecting the same user again leaves the list unchanged.
    /// </summary>
    private void OnMentionUserSelected(MentionUser user)
    {
        if (MentionUserIds.Contains(user.Id)) return;

        MentionUserIds.Add(user.Id);
    }

    /// <summary>
    /// Stores the chosen filter and fetches the matching list: FilterByMe and Mentioned use the
    /// current user's id, and any other value, All included, fetches every ticket.
    /// GetTicketFilterTypes offers All only to admins. Unlike LoadIssueReportsAsync, this leaves
    /// the details panel as it is.
    /// </summary>
    private async Task TicketFilterTypeChangedAsync(TicketFilterType filterType)
    {
        // Stored before the fetch so later refreshes through LoadIssueReportsAsync use the same
        // filter.
        TicketFilterType = filterType;

        try
        {
            ShowSpinner = true;

            switch (filterType)
            {
                case TicketFilterType.FilterByMe:
                    IssueReportList = await IssueReportClient.GetIssueReportsAsync(AuthResponse?.UserId).ConfigureAwait(false);
                    break;
                case TicketFilterType.Mentioned:
                    IssueReportList = await IssueReportService.GetMentionedUserIssues(AuthResponse?.UserId).ConfigureAwait(false);
                    break;
                default:
                    IssueReportList = await IssueReportClient.GetIssueReportsAsync().ConfigureAwait(false);
                    break;
            }

            // Applies the status and issue-type filter to the newly fetched list.
            FilterIssueReportList();

        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            // No explicit StateHasChanged is needed here, since Blazor re-renders once an event
            // callback's task completes.
            ShowSpinner = false;
        }
    }

    /// <summary>
    /// Lists the filter names offered in the dropdown: every TicketFilterType name for Orgn Admin
    /// or School Admin, and all but All for everyone else. UserRoles must already be loaded, which
    /// LoadIssueReportsAsync does before the grid is first shown.
    /// </summary>
    private IEnumerable<string> GetTicketFilterTypes()
    {
        if (UserRoles.Contains("Orgn Admin") || UserRoles.Contains("School Admin"))
        {
            return Enum.GetNames(typeof(TicketFilterType));
        }
        else
        {
            return Enum.GetNames(typeof(TicketFilterType)).Where(x => x != TicketFilterType.All.ToString());
        }
    }
    #endregion

    /// <summary>
    /// Builds the markup in code: an optional header menu, then either the loading spinner or a row
    /// with the ticket list on the left and the details panel on the right, then the ticket form
    /// when it is open and the description dialog. Sequence numbers are tied to source positions
    /// and must stay constant across renders, because the renderer's diffing relies on them.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (ShowHeaderMenu)
        {
            builder.OpenComponent<MenuComponent>(0);
            builder.AddComponentParameter(1, "SmallMenuSize", true);
            builder.CloseComponent();
        }

        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(2);
            builder.AddComponentParameter(3, "Label", "Loading Tickets");
            builder.AddComponentParameter(4, "Centered", true);
            builder.CloseComponent();
        }
        else
        {
            // The two-column row: the list card takes col-md-5 and the details take col-md-7.
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", !IsDynamic ? "p-1" : "");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "row g-2");

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "col-sm-12 col-md-5");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "card");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "card-header py-1 px-2");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "d-flex gap-1 justify-content-between align-items-center");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "d-flex gap-1");
            // In menu-driven mode each configured action becomes a button whose click and disabled
            // state come from ActionService, using the action's function or method name.
            if (IsDynamic)
            {
                // A missing sub menu or action list renders no buttons.
                foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
                {
                    builder.OpenComponent<ScomsButton>(19);
                    builder.AddComponentParameter(20, "ButtonClass", action?.ButtonClass);
                    builder.AddComponentParameter(21, "Title", action?.Title);
                    builder.AddComponentParameter(22, "TooltipPosition", TooltipPosition.Bottom);
                    // The lambda captures this iteration's action, so each button runs its own
                    // function.
                    builder.AddComponentParameter(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                    builder.AddComponentParameter(24, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                    builder.AddAttribute(25, "ChildContent", (RenderFragment)(childBuilder =>
                    {
                        childBuilder.OpenElement(26, "i");
                        childBuilder.AddAttribute(27, "class", action?.Icon);
                        childBuilder.CloseElement();
                    }));
                    builder.CloseComponent();
                }
            }
            else
            {
                // Plain mode: an add button that opens an empty form and a refresh button that
                // reloads the list.
                builder.OpenComponent<ScomsButton>(28);
                builder.AddComponentParameter(29, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddTicket));
                builder.AddComponentParameter(30, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddAttribute(31, "ChildContent", (RenderFragment)(childBuilder =>
                {
                    childBuilder.AddMarkupContent(32, "<i class=\"fa fa-plus\"></i>");
                }));
                builder.CloseComponent();

                builder.OpenComponent<ScomsButton>(34);
                builder.AddComponentParameter(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadIssueReportsAsync));
                builder.AddComponentParameter(36, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddAttribute(37, "ChildContent", (RenderFragment)(childBuilder =>
                {
                    childBuilder.AddMarkupContent(38, "<i class=\"fa fa-refresh\"></i>");
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.AddMarkupContent(40, "<h6 class=\"card-title mb-0\">Tickets</h6>");

            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "d-flex gap-2");
            // Status dropdown: items are the IssueStatus names, parsed back into values and shown
            // by their description; a pick calls IssueStatusChanged, which only re-filters.
            builder.OpenComponent<ScomsDropdownList<IssueStatus, string>>(43);
            builder.AddComponentParameter(44, "Width", "130px");
            builder.AddComponentParameter(45, "FloatingLabel", true);
            builder.AddComponentParameter(46, "Label", "Status");
            builder.AddComponentParameter(47, "EnableFilter", true);
            builder.AddComponentParameter(48, "SelectedValue", IssueStatus);
            builder.AddComponentParameter(49, "SelectedValueChanged", EventCallback.Factory.Create<IssueStatus>(this, IssueStatusChanged));
            builder.AddComponentParameter(50, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(IssueStatus)));
            builder.AddComponentParameter(51, "GetItemValue", new Func<string, IssueStatus>(item => (IssueStatus)Enum.Parse(typeof(IssueStatus), item)));
            builder.AddComponentParameter(52, "GetItemText", new Func<string, string>(item => EnumHelper.GetDescription((IssueStatus)Enum.Parse(typeof(IssueStatus), item))));
            builder.AddComponentParameter(53, "Placeholder", "Issue Status");
            builder.CloseComponent();

            // The filter dropdown exists only in plain mode, and its options depend on the user's
            // roles.
            if (!IsDynamic)
            {
                builder.OpenComponent<ScomsDropdownList<TicketFilterType, string>>(54);
                builder.AddComponentParameter(55, "EnableFilter", true);
                builder.AddComponentParameter(56, "Width", "130px");
                builder.AddComponentParameter(57, "FloatingLabel", true);
                builder.AddComponentParameter(58, "Label", "Filter");
                builder.AddComponentParameter(59, "DataSource", GetTicketFilterTypes());
                builder.AddComponentParameter(60, "SelectedValue", TicketFilterType);
                builder.AddComponentParameter(61, "SelectedValueChanged", EventCallback.Factory.Create<TicketFilterType>(this, TicketFilterTypeChangedAsync));
                builder.AddComponentParameter(62, "GetItemValue", new Func<string, TicketFilterType>(item => (TicketFilterType)Enum.Parse(typeof(TicketFilterType), item)));
                builder.AddComponentParameter(63, "GetItemText", new Func<string, string>(item => EnumHelper.GetDescription((TicketFilterType)Enum.Parse(typeof(TicketFilterType), item))));
                builder.AddComponentParameter(64, "Placeholder", "Filter");
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The grid shows FilteredIssueReportList with per-row colours from
            // HandleRowColorProvider; clicking a row loads that ticket into the details panel.
            builder.OpenComponent<ScomsGridView<DtoForIssueReportDash>>(66);
            builder.AddComponentParameter(67, "DataSource", (IEnumerable<DtoForIssueReportDash>)FilteredIssueReportList);
            builder.AddComponentParameter(68, "PageSize", PageSize);
            builder.AddComponentParameter(69, "EnablePagination", true);
            builder.AddComponentParameter(70, "Height", "60vh");
            builder.AddComponentParameter(71, "SetGridRowColor", new Func<DtoForIssueReportDash, string>(HandleRowColorProvider));
            builder.AddComponentParameter(72, "OnRowClicked", EventCallback.Factory.Create<DtoForIssueReportDash>(this, e => IssueReportDetailsAsync(e.IssueId)));
            builder.AddComponentParameter(73, "EnableSorting", true);
            builder.AddAttribute(74, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                gridBuilder.OpenComponent<GridColumns>(75);
                gridBuilder.AddAttribute(76, "ChildContent", (RenderFragment)(columnsBuilder =>
                {
                    columnsBuilder.OpenComponent<GridColumn>(77);
                    columnsBuilder.AddComponentParameter(78, "Filterable", true);
                    columnsBuilder.AddComponentParameter(79, "Field", "IssueReporter");
                    columnsBuilder.AddComponentParameter(80, "Heading", "Reporter");
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(82);
                    columnsBuilder.AddComponentParameter(83, "Filterable", true);
                    columnsBuilder.AddComponentParameter(84, "Heading", "Title");
                    columnsBuilder.AddAttribute(85, "Template", (RenderFragment<object>)(context => cellBuilder =>
                    {
                        var issueReport = context as DtoForIssueReportDash;
                        cellBuilder.OpenElement(86, "span");
                        var title = issueReport?.IssueTitle;
                        // Titles are shortened with CustomTextLingth to 40; a null title shows
                        // nothing.
                        cellBuilder.AddContent(87, title == null ? null : CYRODEX.Shared.StringHelper.StringHelper.CustomTextLingth(title, 40));
                        cellBuilder.CloseElement();
                    }));
                    columnsBuilder.AddComponentParameter(88, "Field", "IssueTitle");
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(89);
                    columnsBuilder.AddComponentParameter(90, "Filterable", true);
                    columnsBuilder.AddComponentParameter(91, "Field", "IssueCreatedDate");
                    columnsBuilder.AddComponentParameter(92, "Heading", "Date");
                    columnsBuilder.AddAttribute(93, "Template", (RenderFragment<object>)(context => cellBuilder =>
                    {
                        var issueReport = context as DtoForIssueReportDash;
                        cellBuilder.OpenElement(94, "span");
                        // Shown as a Nepali calendar date through the NepDate extension.
                        cellBuilder.AddContent(95, issueReport?.IssueCreatedDate.ToNepaliDate());
                        cellBuilder.CloseElement();
                    }));
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(97);
                    columnsBuilder.AddComponentParameter(98, "Filterable", true);
                    columnsBuilder.AddComponentParameter(99, "Field", "IssuePriority");
                    columnsBuilder.AddComponentParameter(100, "Heading", "Priority");
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(102);
                    columnsBuilder.AddComponentParameter(103, "Heading", "Action");
                    columnsBuilder.AddAttribute(104, "Template", (RenderFragment<object>)(context => cellBuilder =>
                    {
                        var issueReport = context as DtoForIssueReportDash;
                        // In menu-driven mode the edit button needs the Update permission on the
                        // sub menu; in plain mode it is always shown. Either one opens the form
                        // for this row's ticket.
                        if (IsDynamic)
                        {
                            if (SubMenu?.OperationPermissions?.Contains(PermissionType.Update) == true)
                            {
                                cellBuilder.OpenComponent<ScomsButton>(105);
                                cellBuilder.AddComponentParameter(106, "ButtonClass", "p-0 m-0");
                                cellBuilder.AddComponentParameter(107, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenTicketCreationDialog(issueReport.IssueId)));
                                cellBuilder.AddAttribute(108, "ChildContent", (RenderFragment)(iconBuilder =>
                                {
                                    iconBuilder.AddMarkupContent(109, "<i class=\"fa fa-edit\"></i>");
                                }));
                                cellBuilder.CloseComponent();
                            }
                        }
                        else
                        {
                            cellBuilder.OpenComponent<ScomsButton>(110);
                            cellBuilder.AddComponentParameter(111, "ButtonClass", "p-0 m-0");
                            cellBuilder.AddComponentParameter(112, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenTicketCreationDialog(issueReport.IssueId)));
                            cellBuilder.AddAttribute(113, "ChildContent", (RenderFragment)(iconBuilder =>
                            {
                                iconBuilder.AddMarkupContent(114, "<i class=\"fa fa-edit\"></i>");
                            }));
                            cellBuilder.CloseComponent();
                        }
                    }));
                    columnsBuilder.CloseComponent();
                }));
                gridBuilder.CloseComponent();
            }));
            // Keeps a reference to the rendered grid in IssueReportGrid.
            builder.AddComponentReferenceCapture(115, value => IssueReportGrid = (ScomsGridView<DtoForIssueReportDash>)value);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(117, "div");
            builder.AddAttribute(118, "class", "col-sm-12 col-md-7");
            // Right column: a spinner while a ticket loads, the ticket card once it is loaded and
            // shown, or nothing before the first row click or after a reload.
            if (ShowTicketDetailsSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(119);
                builder.CloseComponent();
            }
            else if (IssueReportDetails != null && ShowTicketDetails)
            {
                builder.OpenElement(120, "div");
                builder.AddAttribute(121, "class", "card");
                builder.AddAttribute(122, "style", "box-shadow: rgba(0, 0, 0, 0.16) 0px 1px 4px;");

                builder.OpenElement(123, "div");
                builder.AddAttribute(124, "class", "card-header p-1");
                builder.OpenElement(125, "div");
                builder.AddAttribute(126, "class", "d-flex gap-2 flex-wrap justify-content-between align-items-center");
                builder.AddAttribute(127, "style", "height: 40px;");
                builder.OpenElement(128, "div");
                builder.AddAttribute(129, "class", "d-flex gap-1 align-items-center");
                builder.OpenElement(130, "h5");
                builder.AddAttribute(131, "class", "card-title p-0 text-black m-0");
                builder.AddContent(132, IssueReportDetails?.IssueTitle);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(134, "div");
                builder.OpenElement(135, "span");
                builder.AddAttribute(136, "class", "badge");
                builder.AddAttribute(137, "style", "background-color: " + ScomsConfig.ColorPalette.Primary + "; font-size: 12px");
                builder.AddContent(138, IssueReportDetails?.IssueStatus);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(140, "div");
                builder.AddAttribute(141, "class", "card-body p-1");
                builder.OpenElement(142, "div");
                builder.AddAttribute(143, "style", "height: 63.3vh; overflow: auto;");

                // The description accordion appears only for non-blank text; the HTML goes through
                // HtmlSanitizer before being rendered as raw markup.
                if (!string.IsNullOrWhiteSpace(IssueReportDetails?.IssueDescription))
                {
                    builder.OpenComponent<ScomsAccordion>(144);
                    builder.AddAttribute(145, "ChildContent", (RenderFragment)(accordionBuilder =>
                    {
                        accordionBuilder.OpenComponent<ScomsAccordionItem>(146);
                        accordionBuilder.AddComponentParameter(147, "HeadingBackgroundColor", ScomsConfig.ColorPalette?.Secondary);
                        accordionBuilder.AddAttribute(148, "HeadingTemplate", (RenderFragment)(headingBuilder =>
                        {
                            headingBuilder.AddMarkupContent(149, "<h6>Description</h6>");
                        }));
                        accordionBuilder.AddAttribute(150, "ChildContent", (RenderFragment)(itemBuilder =>
                        {
                            itemBuilder.OpenElement(151, "div");
                            itemBuilder.AddContent(152, (MarkupString)new HtmlSanitizer().Sanitize(IssueReportDetails?.IssueDescription ?? string.Empty));
                            itemBuilder.CloseElement();
                        }));
                        accordionBuilder.CloseComponent();
                    }));
                    builder.CloseComponent();
                }

                builder.OpenElement(153, "div");
                builder.AddAttribute(154, "class", "my-2");
                // The comment box is rendered only when EnableCommentEntry is true, so
                // CommentTextBox is captured only then.
                if (EnableCommentEntry)
                {
                    builder.OpenElement(155, "div");
                    builder.AddAttribute(156, "class", "p-1");
                    builder.AddAttribute(157, "style", "background-color: #e5e5e5; border-radius: 5px;");
                    builder.OpenElement(158, "div");
                    builder.AddAttribute(159, "class", "position-relative");
                    builder.OpenComponent<CYRODEXCommentTextBox>(160);
                    builder.AddComponentParameter(161, "OnUserSelected", EventCallback.Factory.Create<MentionUser>(this, OnMentionUserSelected));
                    builder.AddComponentParameter(162, "Users", MentionUsers);
                    builder.AddComponentParameter(163, "PlaceHolder", "Add a comment. Use @ to mention a person.");
                    builder.AddComponentParameter(164, "Value", ResponseText);
                    // Keeps ResponseText in step with the box, which also shows or hides the
                    // buttons below.
                    builder.AddComponentParameter(165, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ResponseText = value));
                    builder.AddComponentReferenceCapture(166, value => CommentTextBox = (CYRODEXCommentTextBox)value);
                    builder.CloseComponent();

                    // Cancel and Save appear only when the text is not blank.
                    if (!string.IsNullOrWhiteSpace(ResponseText))
                    {
                        builder.OpenElement(167, "div");
                        builder.AddAttribute(168, "class", "d-flex gap-1 justify-content-end mt-1");
                        builder.OpenComponent<ScomsButton>(169);
                        builder.AddComponentParameter(170, "ButtonClass", "btn-danger");
                        // Cancel only resets ResponseText; picked mention ids remain in
                        // MentionUserIds.
                        builder.AddComponentParameter(171, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ResponseText = string.Empty));
                        builder.AddAttribute(172, "ChildContent", (RenderFragment)(buttonBuilder =>
                        {
                            buttonBuilder.AddMarkupContent(173, "Cancel");
                        }));
                        builder.CloseComponent();
                        builder.OpenComponent<ScomsButton>(175);
                        builder.AddComponentParameter(176, "IsDisabled", DisableSaveCommentBtn);
                        // Save is disabled while a save is in progress, which blocks a second
                        // click during the request.
                        builder.AddComponentParameter(177, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ResponseIssueAsync));
                        builder.AddAttribute(178, "ChildContent", (RenderFragment)(buttonBuilder =>
                        {
                            buttonBuilder.AddContent(179, SaveCommentBtnText);
                        }));
                        builder.CloseComponent();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.OpenElement(181, "div");
                // Responses are listed newest first; each shows the first letter of the author's
                // name, the name in upper case, the formatted date and the sanitized text.
                if (IssueReportDetails?.IssueResponse?.Any() == true)
                {
                    var responses = IssueReportDetails?.IssueResponse.OrderByDescending(x => x.ResponseDate).ToList() ?? new List<DtoForIssueResponse>();
                    foreach (var response in responses)
                    {
                        builder.OpenElement(182, "div");
                        builder.AddAttribute(183, "class", "d-flex gap-2 mb-2 p-2");
                        builder.AddAttribute(184, "style", "background-color: #e5e5e5; border-radius: 5px;");
                        builder.OpenElement(185, "div");
                        builder.OpenComponent<ScomsPersona>(186);
                        builder.AddComponentParameter(187, "Size", "35px");
                        // The initial is the first character of ResponseBy.
                        builder.AddComponentParameter(188, "Initials", response?.ResponseBy?.Substring(0, 1));
                        builder.CloseComponent();
                        builder.CloseElement();

                        builder.OpenElement(190, "div");
                        builder.AddAttribute(191, "class", "flex-grow-1");
                        builder.OpenElement(192, "div");
                        builder.AddAttribute(193, "class", "p-0 m-0 mb-1 text-black d-flex alicen-items-center gap-2");
                        builder.OpenElement(194, "p");
                        builder.OpenElement(195, "strong");
                        builder.AddContent(196, response?.ResponseBy.ToUpper());
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.OpenElement(198, "div");
                        if (response?.ResponseDate >= DateTime.MinValue)
                        {
                            builder.OpenElement(199, "p");
                            builder.AddAttribute(200, "class", "mb-0");
                            builder.AddAttribute(201, "style", "color: #3e3e3e");
                            builder.AddMarkupContent(202, " commented on ");
                            builder.AddContent(203, Allevik.Scoms.Shared.Helper.StringHelper.GetScomsDateTimeFormat(response.ResponseDate));
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                        builder.CloseElement();

                        builder.OpenElement(205, "p");
                        builder.AddAttribute(206, "class", "m-0");
                        builder.AddAttribute(207, "style", "color: #0a0a0a");
                        // Response text is sanitized before it is rendered as raw markup.
                        builder.AddContent(208, (MarkupString)new HtmlSanitizer().Sanitize(response?.Response ?? string.Empty));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        // The form sits outside the spinner branch, so it can show even while the list is loading.
        if (ShowTicketCreationDialog)
        {
            builder.OpenComponent<TicketFormComponent>(209);
            builder.AddComponentParameter(210, "TenantIssueType", TenantIssueType);
            builder.AddComponentParameter(211, "DisableIssueDropdown", DisableIssueDropdown);
            builder.AddComponentParameter(212, "IssueId", IssueId);
            builder.AddComponentParameter(213, "OnClose", EventCallback.Factory.Create<bool>(this, HandleTicketCreationDialogAsync));
            builder.CloseComponent();
        }

        // The description dialog is rendered on every pass; ShowTicketDetailsDialog controls
        // whether it is visible, and closing it resets that flag.
        builder.OpenComponent<ScomsDialog>(214);
        builder.AddComponentParameter(215, "ShowDialog", ShowTicketDetailsDialog);
        builder.AddComponentParameter(216, "Width", "800px");
        builder.AddComponentParameter(217, "ShowFooter", false);
        builder.AddComponentParameter(218, "OnClose", EventCallback.Factory.Create<bool>(this, () => ShowTicketDetailsDialog = false));
        builder.AddAttribute(219, "Title", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(220, IssueReportDetails?.IssueTitle);
        }));
        builder.AddAttribute(221, "ChildContent", (RenderFragment)(dialogBuilder =>
        {
            dialogBuilder.OpenElement(222, "div");
            dialogBuilder.AddAttribute(223, "style", "max-height: 40vh; overflow-y: auto");
            // The same sanitized description as in the accordion.
            dialogBuilder.AddContent(224, (MarkupString)new HtmlSanitizer().Sanitize(IssueReportDetails?.IssueDescription ?? string.Empty));
            dialogBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }
}
