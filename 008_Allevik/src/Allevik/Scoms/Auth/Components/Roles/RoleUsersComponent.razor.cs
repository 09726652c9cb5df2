/*
 * Lists the users who hold one role within one tenant, lets the operator add several users to that
 * role at once, and removes a single user after confirmation. On initialization it reads the
 * organisation auth info from browser local storage under "orgnInfo", then loads the role's users
 * through the tenant-role client. Each successful add or remove reloads that list. Dialog
 * visibility, button text and disabled flags live in component properties: the handlers set them
 * and BuildRenderTree reads them on the next render. The render tree is built by hand, with a
 * spinner taking the place of the card and grid while loading, and both dialogs emitted after it
 * in either case.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.MultiSelectDropDown;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;

namespace Allevik.Scoms.Auth.Components.Roles;

public class RoleUsersComponent : ComponentBase
{
    [Inject] public IAuthService AuthService { get; set; } = default!;
    [Inject] public ITenantRolesUserClient TenantRolesUserClient { get; set; } = default!;
    [Inject] public ILocalStorageService LocalStorageService { get; set; } = default!;
    [Inject] public IToastService ToastService { get; set; } = default!;
    /// <summary>
    /// Together with TenantId this scopes the load and add calls; removal sends only this and the
    /// row's UserId.
    /// </summary>
    [Parameter] public Guid RoleId { get; set; } = default!;
    [Parameter] public string Title { get; set; } = default!;
    [Parameter] public EventCallback GoBack { get; set; } = default!;
    [Parameter] public Guid TenantId { get; set; } = default!;

    /// <summary>
    /// Supplies the acting user's id for CreatedBy and UpdatedBy when users are added. If the
    /// storage item is absent this is null, and Guid.Parse in the add handler throws; the general
    /// catch then shows that as a toast.
    /// </summary>
    public DtosForOrgnAuthResponse AuthResponse { get; set; } = default!;
    /// <summary>
    /// Data source for the grid, and also the set of existing members that the add dialog filters
    /// out. It is null until the first load succeeds and keeps its previous value if a later load
    /// fails.
    /// </summary>
    public List<TenantUserRolesDto> RoleUsers { get; set; } = default!;
    /// <summary>
    /// Holds the row staged for deletion by OpenDeleteConfirmationDialog and read by the delete
    /// handler.
    /// </summary>
    public TenantUserRolesDto RoleUser { get; set; } = default!;
    /// <summary>
    /// Assigned by the reference capture in BuildRenderTree so the search box can call Search on
    /// the live grid instance.
    /// </summary>
    public ScomsGridView<TenantUserRolesDto> RoleUsersGridView { get; set; } = default!;
    public List<DtoForUserInfo> UsersInfos { get; set; } = default!;
    /// <summary>
    /// Tenant users who are not yet in the role; this, not UsersInfos, feeds the multi-select
    /// dropdown.
    /// </summary>
    public List<DtoForUserInfo> FilteredUsersInfos { get; set; } = default!;
    public bool ShowSpinner { get; set; }

    public bool ShowEntryDialogSpinner { get; set; }
    public bool ShowEntryDialog { get; set; }
    public bool DisableEntryDialogPrimaryBtn { get; set; }
    public string EntryDialogPrimaryBtnText { get; set; } = default!;
    public string EntryDialogTitle { get; set; } = default!;
    public bool ShowDeleteConfirmationDialog { get; set; }
    public bool DisableDeleteConfirmationDialogPrimaryBtn { get; set; }
    public string DeleteConfirmatationDialogPrimaryBtnText { get; set; } = default!;

    /// <summary>
    /// Applied to every row created in one add batch, so all users added together share the same
    /// active state.
    /// </summary>
    public bool UserIsActive { get; set; }
    /// <summary>
    /// Selected user ids from the dropdown. It is cleared each time the entry dialog opens and
    /// replaced wholesale on every selection change.
    /// </summary>
    public List<Guid> UserIds { get; set; } = [];
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            // Read before the list loads so AuthResponse is available to later handlers; the key
            // must match the one used when the organisation info was stored.
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo");
            // Exceptions from the client call are caught inside RefreshRoleUsersAsync, so the
            // catches here mainly cover the local storage read.
            await RefreshRoleUsersAsync();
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

    /// <summary>
    /// Reloads the grid data; also bound directly to the header's refresh button. The spinner hides
    /// the card and grid for the duration of the call.
    /// </summary>
    private async Task RefreshRoleUsersAsync()
    {
        try
        {
            ShowSpinner = true;
            RoleUsers = await TenantRolesUserClient.GetTenantRoleUsersAsync(TenantId, RoleId);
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

    /// <summary>
    /// Shows the panel at once with its inner spinner, resets the form to an empty selection with
    /// Active checked, then fetches all tenant users. The finally block removes the spinner whether
    /// or not the fetch succeeded.
    /// </summary>
    private async Task OpenEntryDialogAsync()
    {
        try
        {
            ShowEntryDialog = true;
            EntryDialogTitle = "Add User";
            EntryDialogPrimaryBtnText = "Add";
            DisableEntryDialogPrimaryBtn = false;
            ShowEntryDialogSpinner = true;
            UserIds.Clear();
            UserIsActive = true;
            RoleUser = new TenantUserRolesDto();
            UsersInfos = await AuthService.GetUserInfoesAsync(TenantId.ToString());
            // Removes users already in the role by comparing parsed GUIDs. For example, if the
            // tenant users are A, B and C and RoleUsers holds B, the dropdown offers A and C. A
            // UserId that is not a valid GUID throws FormatException, which is reported by the
            // general catch.
            FilteredUsersInfos = UsersInfos.Where(x => !RoleUsers.Any(y => y.UserId == Guid.Parse(x.UserId))).ToList();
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
            ShowEntryDialogSpinner = false;
        }
    }

    /// <summary>
    /// Receives the dialog's close result: false means the dialog was dismissed and only hides it,
    /// and true means the primary button was pressed.
    /// </summary>
    private async Task HandleEntryDialogAsync(bool status)
    {
        if (!status)
        {
            ShowEntryDialog = false;
            return;
        }

        try
        {
            // Disables the primary button and changes its text while the request runs, so a second
            // press cannot submit the same batch again.
            DisableEntryDialogPrimaryBtn = true;
            EntryDialogPrimaryBtnText = "Adding User...";

            // Builds one DTO per selected id, all sharing the same timestamps, actor and active
            // flag. With two users selected, two rows go to the client in a single call. With no
            // users selected, an empty list is sent.
            List<TenantUserRolesDto> users = UserIds.Select(userId => new TenantUserRolesDto
            {
                RoleId = RoleId,
                UserId = userId,
                TenantId = TenantId,
                CreatedDate = DateTime.UtcNow,
                CreatedBy = Guid.Parse(AuthResponse?.UserId!),
                UpdatedDate = DateTime.UtcNow,
                UpdatedBy = Guid.Parse(AuthResponse?.UserId!),
                IsActive = UserIsActive,
            }).ToList();

            Response response = await TenantRolesUserClient.AddUserToRoleAsync(users);

            // On a failed response the dialog stays open with the selection intact, and the
            // finally block re-enables the button so the operator can retry.
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }

            // Closes the panel before reloading, so the refreshed grid renders without the dialog
            // over it.
            ShowEntryDialog = false;
            ToastService.ShowSuccess("User added to role successfully");
            await RefreshRoleUsersAsync();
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
            // Runs on every path, including the early return after a failed response, and restores
            // the button to its idle state.
            ShowEntryDialogSpinner = false;
            DisableEntryDialogPrimaryBtn = false;
            EntryDialogPrimaryBtnText = "Add";
        }
    }

    /// <summary>
    /// Only stages the row and shows the confirmation dialog; nothing is sent until the dialog
    /// reports a confirm.
    /// </summary>
    private void OpenDeleteConfirmationDialog(TenantUserRolesDto roleUser)
    {
        DisableDeleteConfirmationDialogPrimaryBtn = false;
        DeleteConfirmatationDialogPrimaryBtnText = "Delete";
        ShowDeleteConfirmationDialog = true;
        RoleUser = roleUser;
    }

    /// <summary>
    /// Called by the confirmation dialog's OnClose: false cancels, and true removes the staged
    /// RoleUser from this role.
    /// </summary>
    private async Task HandleRoleDeleteConfirmationDialogAsync(bool status)
    {
        if (!status)
        {
            ShowDeleteConfirmationDialog = false;
            return;
        }

        try
        {
            DisableDeleteConfirmationDialogPrimaryBtn = true;
            DeleteConfirmatationDialogPrimaryBtnText = "Deleting...";

            // Identifies the membership by the staged row's UserId and the component's RoleId;
            // TenantId is not part of this call.
            Response response = await TenantRolesUserClient.RemoveUserFromRoleAsync(RoleUser.UserId, RoleId);

            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }

            ShowDeleteConfirmationDialog = false;
            ToastService.ShowSuccess("User removed from role successfully");
            await RefreshRoleUsersAsync();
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
            // On failure ShowDeleteConfirmationDialog stays true, so the restored button lets the
            // operator retry the same removal.
            DisableDeleteConfirmationDialogPrimaryBtn = false;
            DeleteConfirmatationDialogPrimaryBtnText = "Delete";
        }
    }
    /// <summary>
    /// Copies the selection into a new list, so UserIds does not depend on the enumerable the
    /// dropdown passed in.
    /// </summary>
    private void OnUserMultiSelectChanged(IEnumerable<Guid> userIds)
    {
        UserIds = [.. userIds];
    }

    /// <summary>
    /// Sequence numbers are literal and must stay unique and unchanged for each position in a given
    /// builder, because the renderer diffs on them. Nested fragments reuse the same numbering
    /// space, so new elements need numbers that do not clash.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // While loading, only the spinner is rendered. The search box and grid are absent, and
        // RoleUsersGridView keeps whatever instance was captured last.
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "card");
            builder.AddAttribute(3, "style", "border-top: 3px solid #002a5c");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-header py-1 px-2");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "d-flex gap-1 align-items-md-center flex-column flex-md-row");
            builder.OpenElement(8, "div");

            builder.OpenComponent<ScomsButton>(9);
            // Wrapped in a lambda because OpenEntryDialogAsync takes no MouseEventArgs; the
            // refresh button below can use a method group for the same reason.
            builder.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEntryDialogAsync()));
            builder.AddComponentParameter(11, "Title", "Add User");
            builder.AddComponentParameter(12, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(14, "<i class=\"fa fa-plus\"></i>");
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(15, "\n                    ");

            builder.OpenComponent<ScomsButton>(16);
            builder.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshRoleUsersAsync));
            builder.AddComponentParameter(18, "Title", "Refresh Users");
            builder.AddComponentParameter(19, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddAttribute(20, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(21, "<i class=\"fa fa-refresh\"></i>");
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(22, "\n                ");

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "mx-auto");
            builder.OpenElement(25, "p");
            builder.AddContent(26, Title);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(27, "\n                ");

            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<ScomsTextBox>(30);
            builder.AddComponentParameter(31, "Placeholder", "Search");
            // Filtering is delegated to the grid's own Search; this relies on the reference
            // capture further down having already run.
            builder.AddComponentParameter(32, "OnInput", EventCallback.Factory.Create<string>(this, (string e) => RoleUsersGridView.Search(e)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(33, "\n");

            builder.OpenComponent<ScomsGridView<TenantUserRolesDto>>(34);
            // Passes the current list instance, so after a refresh the next render hands the grid
            // the newly loaded list.
            builder.AddComponentParameter(35, "DataSource", (IEnumerable<TenantUserRolesDto>)RoleUsers);
            builder.AddComponentParameter(36, "PageSize", 20);
            builder.AddComponentParameter(37, "EnablePagination", true);
            builder.AddComponentParameter(38, "EnableSorting", true);
            builder.AddComponentParameter(39, "EnableHover", true);
            builder.AddAttribute(40, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<GridColumns>(41);
                grid.AddAttribute(42, "ChildContent", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<GridColumn>(43);
                    columns.AddComponentParameter(44, "Heading", "Full Name");
                    columns.AddComponentParameter(45, "Field", "UserDisplayName");
                    columns.AddComponentParameter(46, "Sortable", true);
                    columns.CloseComponent();
                    columns.AddMarkupContent(47, "\n            ");

                    columns.OpenComponent<GridColumn>(48);
                    columns.AddComponentParameter(49, "Heading", "Username");
                    columns.AddComponentParameter(50, "Field", "UserName");
                    columns.AddComponentParameter(51, "Sortable", true);
                    columns.CloseComponent();
                    columns.AddMarkupContent(52, "\n            ");

                    columns.OpenComponent<GridColumn>(53);
                    columns.AddComponentParameter(54, "Heading", "Email");
                    columns.AddComponentParameter(55, "Field", "EmailAddress");
                    columns.AddComponentParameter(56, "Sortable", true);
                    columns.CloseComponent();
                    columns.AddMarkupContent(57, "\n            ");

                    columns.OpenComponent<GridColumn>(58);
                    columns.AddComponentParameter(59, "Heading", "Status");
                    columns.AddComponentParameter(60, "Field", "IsActive");
                    columns.AddComponentParameter(61, "Sortable", false);
                    // Grid templates receive the row as object, so the cell casts it back to the
                    // DTO before choosing the badge class and text.
                    columns.AddAttribute(62, "Template", (RenderFragment<object>)(context => cell =>
                    {
                        TenantUserRolesDto roleUser = (context as TenantUserRolesDto)!;
                        cell.OpenElement(63, "span");
                        cell.AddAttribute(64, "class", "badge " + (roleUser.IsActive ? "brand-background-color" : "bg-secondary"));
                        cell.AddContent(65, roleUser.IsActive ? "Active" : "Inactive");
                        cell.CloseElement();
                    }));
                    columns.CloseComponent();
                    columns.AddMarkupContent(66, "\n            ");

                    columns.OpenComponent<GridColumn>(67);
                    columns.AddComponentParameter(68, "Heading", "Action");
                    columns.AddAttribute(69, "Template", (RenderFragment<object>)(context => cell =>
                    {
                        TenantUserRolesDto user = (context as TenantUserRolesDto)!;
                        cell.OpenComponent<ScomsButton>(70);
                        cell.AddComponentParameter(71, "Title", "Delete");
                        // The closure captures this row's DTO, so each delete button stages its
                        // own user.
                        cell.AddComponentParameter(72, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDeleteConfirmationDialog(user)));
                        cell.AddComponentParameter(73, "ButtonClass", "p-0 m-0 text-danger");
                        cell.AddAttribute(74, "ChildContent", (RenderFragment)(icon =>
                        {
                            icon.AddMarkupContent(75, "<i class=\"fa fa-trash\"></i>");
                        }));
                        cell.CloseComponent();
                    }));
                    columns.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            // Re-runs whenever the grid component instance is created, which keeps
            // RoleUsersGridView pointing at the rendered grid.
            builder.AddComponentReferenceCapture(76, value => RoleUsersGridView = (ScomsGridView<TenantUserRolesDto>)value);
            builder.CloseComponent();
        }

        // Both dialogs sit outside the spinner branch, so they stay mounted and keep their state
        // while the list reloads.
        builder.OpenComponent<ScomsDialog>(77);
        builder.AddComponentParameter(78, "ShowDialog", ShowDeleteConfirmationDialog);
        builder.AddComponentParameter(79, "PrimaryButtonText", DeleteConfirmatationDialogPrimaryBtnText);
        builder.AddComponentParameter(80, "DisablePrimaryButton", DisableDeleteConfirmationDialogPrimaryBtn);
        // The dialog's boolean close result goes straight to the handler, which distinguishes
        // confirm from dismiss.
        builder.AddComponentParameter(81, "OnClose", EventCallback.Factory.Create<bool>(this, HandleRoleDeleteConfirmationDialogAsync));
        builder.AddAttribute(82, "Title", (RenderFragment)(title =>
        {
            title.AddContent(83, "Confirmation");
        }));
        builder.AddAttribute(84, "ChildContent", (RenderFragment)(content =>
        {
            content.AddMarkupContent(85, "<p>Do you want to remove this user from the role?</p>");
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(86, "\n\n");

        builder.OpenComponent<ScomsDialog>(87);
        builder.AddComponentParameter(88, "ShowDialog", ShowEntryDialog);
        // Entry form opens as a narrow side panel rather than a centred modal.
        builder.AddComponentParameter(89, "ShowAsPanel", true);
        builder.AddComponentParameter(90, "Width", "300px");
        builder.AddComponentParameter(91, "PrimaryButtonText", EntryDialogPrimaryBtnText);
        builder.AddComponentParameter(92, "DisablePrimaryButton", DisableEntryDialogPrimaryBtn);
        builder.AddComponentParameter(93, "OnClose", EventCallback.Factory.Create<bool>(this, HandleEntryDialogAsync));
        builder.AddAttribute(94, "Title", (RenderFragment)(title =>
        {
            title.AddContent(95, EntryDialogTitle);
        }));
        builder.AddAttribute(96, "ChildContent", (RenderFragment)(content =>
        {
            // Shown while OpenEntryDialogAsync fetches tenant users, which prevents selection from
            // a stale or null list.
            if (ShowEntryDialogSpinner)
            {
                content.OpenComponent<ScomsSpinner>(97);
                content.CloseComponent();
            }
            else
            {
                content.OpenElement(98, "div");
                content.OpenComponent<ScomsCheckbox>(99);
                content.AddComponentParameter(100, "Label", "Active");
                content.AddComponentParameter(101, "Checked", UserIsActive);
                // The checkbox is bound by hand: it reads UserIsActive and writes it back through
                // CheckedChanged.
                content.AddComponentParameter(102, "CheckedChanged", EventCallback.Factory.Create<bool>(this, (bool value) => UserIsActive = value));
                content.CloseComponent();
                content.CloseElement();
                content.AddMarkupContent(103, "\n            ");

                content.OpenElement(104, "div");
                content.AddAttribute(105, "class", "mb-2");
                content.OpenComponent<ScomsMultiSelectDropdown<Guid, DtoForUserInfo>>(106);
                content.AddComponentParameter(107, "DataSource", (IEnumerable<DtoForUserInfo>)FilteredUsersInfos);
                content.AddComponentParameter(108, "GetItemText", new Func<DtoForUserInfo, string>(item => item.UserFullName));
                // Converts the string UserId to a Guid so the dropdown's values match the Guid
                // list held in UserIds and posted on add.
                content.AddComponentParameter(109, "GetItemValue", new Func<DtoForUserInfo, Guid>(item => Guid.Parse(item.UserId)));
                content.AddComponentParameter(110, "Label", "User");
                content.AddComponentParameter(111, "Placeholder", "User");
                content.AddComponentParameter(112, "SelectedValues", (IEnumerable<Guid>)UserIds);
                // Selection changes go through OnUserMultiSelectChanged, which replaces UserIds;
                // the next render feeds the new list back as SelectedValues.
                content.AddComponentParameter(113, "SelectedValuesChanged", EventCallback.Factory.Create<IEnumerable<Guid>>(this, OnUserMultiSelectChanged));
                content.AddComponentParameter(114, "EnableFilter", true);
                content.CloseComponent();
                content.CloseElement();
            }
        }));
        builder.CloseComponent();
    }
}
