/*
 * Shows one employee's roles and lets users in the admin roles remove a role or open a form to add
 * one. On initialization it looks up the submenu, reads organisation info from local storage, then
 * fetches the employee record and role names together. Roles render as a paged list view on mobile
 * devices or as a table elsewhere, with a spinner in their place while loading. A trash icon opens
 * a confirmation dialog, and confirming sends a removal request built from the employee's mobile
 * number, the tenant id and the selected role. After a successful add or removal,
 * OnInitializedAsync is run again to reload the roles.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.UI.Components.Interface;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Response;
using System.Text.Json;
using CYRODEX.Shared.Enum;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.ListView;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Services;
using Blazored.LocalStorage;
using System.Net.Http;
using Allevik.Scoms.Shared.Helper;

namespace Allevik.Scoms.HRM.Components.Profile
{
    public class EmployeeRoleComponent : ComponentBase
    {
        [Inject] public ILocalStorageService LocalStorageService { get; set; }
        [Inject] public NavigationManager NavigationManager { get; set; }
        [Inject] public AuthenticationStateProvider AuthenticationStateProvider { get; set; }
        [Inject] public IEmployeeInfoClient EmployeeInfoClient { get; set; }
        [Inject] public ITenantService TenantService { get; set; }
        [Inject] public IToastService ToastService { get; set; }
        [Inject] public IAuthService AuthService { get; set; }
        /// <summary>
        /// The same id is passed to both the employee info lookup and the role lookup.
        /// </summary>
        [Parameter] public int EmployeeId { get; set; }
        /// <summary>
        /// ApplicationUrl and MenuUrl are given a leading slash before the submenu lookup, so "hrm"
        /// is passed as "/hrm".
        /// </summary>
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string ApplicationUrl { get; set; }
        [Parameter] public string MenuUrl { get; set; }
        /// <summary>
        /// When true, hides the submenu action bar and the remove button in the list view. The
        /// table's remove column is controlled by ShowGridAction instead.
        /// </summary>
        [Parameter] public bool ShowStaticActionsOnly { get; set; }
        [Parameter] public string ThemeColor { get; set; } = ScomsConfig.ColorPalette.Primary;
        [Parameter] public bool ShowGridAction { get; set; } = true;
        /// <summary>
        /// Used only by the mobile list view.
        /// </summary>
        [Parameter] public int ListViewPageSize { get; set; } = 3;
        /// <summary>
        /// Role names as display text. ShowRemoveUserRoleForm converts a name back to RolesOfUser
        /// by its description.
        /// </summary>
        public List<string> EmployeeRoles { get; set; } = new List<string>();
        public StaffMainDto EmployeeInfo { get; set; }
        /// <summary>
        /// Primary text of the remove dialog: "Remove" while the dialog is open, "Processing..."
        /// during the request, and "Add" after the dialog has closed.
        /// </summary>
        public string ButtonText { get; set; } = string.Empty;
        /// <summary>
        /// The same request object is reused, and its fields are overwritten on each removal.
        /// </summary>
        public DtoForUserRoles RolesOfEmployee { get; set; } = new DtoForUserRoles();
        public bool ShowSpinner { get; set; }
        public bool ShowAddRoleForm { get; set; } = false;
        public bool ShowRemoveRoleForm { get; set; } = false;
        /// <summary>
        /// The role being removed. It is shown in the confirmation text and sent as the only role
        /// in the request.
        /// </summary>
        public RolesOfUser SingleUserRole { get; set; }
        public DtoForSubMenus SubMenu { get; set; }
        /// <summary>
        /// Its organisation id is passed as TenantId to the add form; the render code tolerates
        /// this value being null.
        /// </summary>
        public DtosForOrgnAuthResponse AuthResponse { get; set; }
        /// <summary>
        /// Also called directly after an add or a removal to reload the data. The spinner flag is
        /// set first so that any render during the awaits shows the spinner.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);

                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

                // Both calls are started before either is awaited, so the total wait is about that
                // of the slower call.
                var employeeInfoTask = Task.Run(async () => await EmployeeInfoClient.EmployeeInfoAsync(EmployeeId).ConfigureAwait(false));
                var employeeRolesTask = Task.Run(async () => await AuthService.GetScomsUserRolesAsync(EmployeeId).ConfigureAwait(false));

                // If either call throws, WhenAll rethrows, the two assignments below are skipped,
                // and the fields keep their previous values (an empty list and null on the first
                // run).
                await Task.WhenAll(employeeInfoTask, employeeRolesTask).ConfigureAwait(false);

                // Result does not block here because WhenAll has already completed both tasks.
                EmployeeRoles = employeeRolesTask.Result;
                EmployeeInfo = employeeInfoTask.Result;
            }
            catch (HttpRequestException httpException)
            {
                // This catch must come before the general Exception catch, or C# rejects the more
                // specific one as unreachable.
                HandleException.HttpRequestException(httpException, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                // Runs on success and on failure, so the roles or the empty view always replace
                // the spinner.
                ShowSpinner = false;
            }
        }
        /// <summary>
        /// The role argument is the display text from the list. It is mapped to the enum before the
        /// dialog opens, so the confirmation shows the parsed role.
        /// </summary>
        private void ShowRemoveUserRoleForm(string role)
        {
            ButtonText = "Remove";
            SingleUserRole = EnumHelper.GetEnumValueFromDescription<RolesOfUser>(role);
            ShowRemoveRoleForm = true;
        }
        private void ShowAddEmployeeRoleForm()
        {
            ShowAddRoleForm = true;
        }
        /// <summary>
        /// Status false means the add form was cancelled. True means a role was added, so the list
        /// is reloaded. Either way the form is removed.
        /// </summary>
        private async Task AddUserRoleAsync(bool status)
        {
            if (!status)
            {
                ShowAddRoleForm = false;
                return;
            }
            ShowAddRoleForm = false;
            await OnInitializedAsync().ConfigureAwait(false);
        }
        private async Task RemoveUserRoleAsync()
        {
            try
            {
                ShowSpinner = true;
                ButtonText = "Processing...";
                // The mobile number is used as the username. Without it the request is not sent,
                // and the finally block puts the open dialog's button back to "Remove".
                if (string.IsNullOrWhiteSpace(EmployeeInfo?.MobileNo))
                {
                    ToastService.ShowError("Invalid username! The username needs to be a valid mobile number", true);
                    return;
                }
                // Already checked to be non-blank above.
                RolesOfEmployee.UserName = EmployeeInfo?.MobileNo;
                // The tenant id for removal comes from TenantService, not from the stored
                // organisation info used by the add form.
                RolesOfEmployee.TenantId = await TenantService.GetTenantIdAsync().ConfigureAwait(false);
                RolesOfEmployee.UserRoles = new List<RolesOfUser> { SingleUserRole };
                var response = await AuthService.RemoveUserRolesAsync(RolesOfEmployee).ConfigureAwait(false);
                // The body is read before the status check because the failure branch needs it.
                var context = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    ToastService.ShowSuccess("Role Removed Successfully");
                    // The dialog is closed only after the reload. On failure it stays open with
                    // the same role selected.
                    await OnInitializedAsync().ConfigureAwait(false);
                    ShowRemoveRoleForm = false;
                }
                else
                {
                    // A body that is not JSON of this shape makes Deserialize throw a
                    // JsonException, and the general catch shows that message instead.
                    var error = JsonSerializer.Deserialize<Response>(context);
                    ToastService.ShowError(error.Message, true);
                }
            }
            catch (HttpRequestException httpException)
            {
                HandleException.HttpRequestException(httpException, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                ShowSpinner = false;
                // Resets the selection to Select and the button text to "Add" once the dialog has
                // closed. If the dialog stays open after a failure, it keeps the chosen role and
                // shows "Remove" again so the user can retry.
                if (!ShowRemoveRoleForm)
                {
                    SingleUserRole = RolesOfUser.Select;
                    ButtonText = "Add";
                }
                else
                {
                    ButtonText = "Remove";
                }
            }
        }
        /// <summary>
        /// True confirms the removal. False only closes the dialog, leaving SingleUserRole and
        /// ButtonText as they were.
        /// </summary>
        private async Task HandleRemoveRoleDialogAsync(bool status)
        {
            if (status)
                await RemoveUserRoleAsync().ConfigureAwait(false);
            else
                ShowRemoveRoleForm = false;
        }

        /// <summary>
        /// The spinner replaces the roles section only. The add form and the remove dialog are
        /// built outside that branch, so they stay in the tree while loading. Sequence numbers are
        /// fixed literals per call site, which Blazor's diff uses to match frames between renders,
        /// so each must stay constant and unique within this method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.CloseComponent();
            }
            else
            {
                if (!ShowStaticActionsOnly)
                {
                    builder.OpenElement(1, "div");
                    builder.AddAttribute(2, "class", "row my-2");
                    builder.OpenComponent<AuthorizeView>(3);
                    // AuthorizeView reads Roles as a comma-separated list, and its content is
                    // shown only to users in one of them.
                    builder.AddComponentParameter(4, "Roles", "Orgn Admin, School Admin");
                    builder.AddAttribute(5, "ChildContent", (RenderFragment<AuthenticationState>)(authState => RenderMenuActions));
                    builder.CloseComponent();
                    builder.CloseElement();
                }

                // A device flag chooses between the paged list view and the table.
                if (ScomsConfig.IsMobileDevice)
                    RenderRoleListView(builder);
                else
                    RenderRoleTable(builder);
            }

            if (ShowAddRoleForm)
            {
                // The entry component exists only while ShowAddRoleForm is true, so each opening
                // starts it with fresh state.
                builder.OpenComponent<EmployeeRoleEntryComponent>(57);
                builder.AddComponentParameter(58, "Username", EmployeeInfo?.MobileNo);
                builder.AddComponentParameter(59, "CloseDialog", EventCallback.Factory.Create<bool>(this, AddUserRoleAsync));
                // This is null when no organisation info was stored.
                builder.AddComponentParameter(60, "TenantId", AuthResponse?.TenantOfficesProfile?.OrgnId);
                builder.CloseComponent();
            }

            builder.OpenComponent<ScomsDialog>(61);
            // The dialog is always in the tree, and this flag controls whether it is shown.
            builder.AddComponentParameter(62, "ShowDialog", ShowRemoveRoleForm);
            builder.AddComponentParameter(63, "PrimaryButtonText", ButtonText);
            builder.AddComponentParameter(64, "Width", "500px");
            builder.AddComponentParameter(65, "OnClose", EventCallback.Factory.Create<bool>(this, HandleRemoveRoleDialogAsync));
            builder.AddAttribute(66, "Title", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddMarkupContent(67, "\n        Remove Role\n    ");
            }));
            builder.AddAttribute(68, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenElement(69, "p");
                contentBuilder.AddContent(70, "Do you really want to remove role: ");
                // The enum value is rendered as text here, so it may differ from the description
                // text shown in the list.
                contentBuilder.AddContent(71, SingleUserRole);
                contentBuilder.AddContent(72, "?");
                contentBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// One button is rendered per submenu action. A null SubMenu or action list renders no
        /// buttons.
        /// </summary>
        private void RenderMenuActions(RenderTreeBuilder builder)
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "d-flex flex-row");
            if (SubMenu?.Actions != null)
            foreach (var action in SubMenu.Actions)
            {
                builder.OpenComponent<ScomsButton>(8);
                builder.AddComponentParameter(9, "ButtonClass", action?.ButtonClass);
                builder.AddComponentParameter(10, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddComponentParameter(11, "Title", action?.Title);
                // The foreach variable is a new variable on each iteration, so every button's
                // lambda uses its own action. Clicks and the disabled state are delegated to
                // ActionService with the action's Function and Method values.
                builder.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                builder.AddComponentParameter(13, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddAttribute(14, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.OpenElement(15, "i");
                    iconBuilder.AddAttribute(16, "class", action?.Icon);
                    iconBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        private void RenderRoleListView(RenderTreeBuilder builder)
        {
            // Each page shows ListViewPageSize roles, and every item is drawn by
            // RenderRoleListItem.
            builder.OpenComponent<ScomsListViewComponent<string>>(17);
            builder.AddComponentParameter(18, "Height", "94%");
            builder.AddComponentParameter(19, "DataSource", EmployeeRoles);
            builder.AddComponentParameter(20, "EnablePagination", true);
            builder.AddComponentParameter(21, "PageSize", ListViewPageSize);
            builder.AddComponentParameter(22, "CssClass", "mt-1");
            builder.AddComponentParameter(23, "Style", "background-color: whitesmoke");
            builder.AddComponentParameter(24, "Template", (RenderFragment<string>)(role => itemBuilder => RenderRoleListItem(itemBuilder, role)));
            builder.CloseComponent();
        }

        /// <summary>
        /// The same sequence numbers are used for every item; that is allowed because each item
        /// renders into its own template fragment.
        /// </summary>
        private void RenderRoleListItem(RenderTreeBuilder builder, string role)
        {
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "d-flex gap-2 align-items-center py-2");
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "flex-grow-1");
            builder.OpenElement(29, "p");
            builder.AddContent(30, role);
            builder.CloseElement();
            builder.CloseElement();
            if (!ShowStaticActionsOnly)
            {
                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "d-flex align-items-center gap-1");
                builder.OpenComponent<AuthorizeView>(33);
                builder.AddComponentParameter(34, "Roles", "Orgn Admin,  School Admin");
                // The remove button is in the Authorized fragment, so only users in the listed
                // roles see it.
                builder.AddAttribute(35, "Authorized", (RenderFragment<AuthenticationState>)(authState => buttonBuilder =>
                {
                    buttonBuilder.OpenComponent<ScomsButton>(36);
                    buttonBuilder.AddComponentParameter(37, "ButtonClass", "m-0 p-0 text-danger");
                    // The lambda captures this item's role text and passes it to the remove
                    // dialog.
                    buttonBuilder.AddComponentParameter(38, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowRemoveUserRoleForm(role)));
                    buttonBuilder.AddAttribute(39, "ChildContent", (RenderFragment)(iconBuilder =>
                    {
                        iconBuilder.AddMarkupContent(40, "<i class=\"fa fas fa-solid fa-trash\"></i>");
                    }));
                    buttonBuilder.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// One row per role; an empty role list renders an empty tbody.
        /// </summary>
        private void RenderRoleTable(RenderTreeBuilder builder)
        {
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "maintain_table my-1");
            builder.OpenElement(43, "table");
            builder.AddAttribute(44, "class", "table table-sm table-bordered");
            builder.OpenElement(45, "tbody");
            foreach (var role in EmployeeRoles)
            {
                builder.OpenElement(46, "tr");
                builder.OpenElement(47, "td");
                builder.AddContent(48, role);
                builder.CloseElement();
                // When false, rows have only the role name and no remove icon.
                if (ShowGridAction)
                {
                    builder.OpenElement(49, "td");
                    builder.OpenComponent<AuthorizeView>(50);
                    builder.AddComponentParameter(51, "Roles", "Orgn Admin,  School Admin");
                    builder.AddAttribute(52, "ChildContent", (RenderFragment<AuthenticationState>)(authState => cellBuilder =>
                    {
                        cellBuilder.OpenElement(53, "span");
                        cellBuilder.AddAttribute(54, "class", "text-center d-block");
                        // A click on the icon cell opens the confirmation dialog for that row's
                        // role.
                        cellBuilder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowRemoveUserRoleForm(role)));
                        cellBuilder.AddMarkupContent(56, "<i class=\"fa fas fa-solid fa-trash\" style=\"color: #c9030d;\"></i>");
                        cellBuilder.CloseElement();
                    }));
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
