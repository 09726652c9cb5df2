/*
 * Shows a dialog panel for adding one role to a user. The dropdown lists every RolesOfUser name,
 * and the primary button stays disabled while a request runs or no role above Select is chosen.
 * The dialog's close callback drives RoleSubmitAsync: false tells the parent to close, and true
 * sends the Username, the TenantId and the chosen role to AuthService.AddUserRolesAsync. On
 * success the parent is told with true; on failure the dialog stays open with an error toast.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.UI.Components.Interface;
using System.Text.Json;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Blazored.LocalStorage;
using System.Net.Http;
using Allevik.Scoms.Shared.Helper;

namespace Allevik.Scoms.HRM.Components.Profile
{
    public class EmployeeRoleEntryComponent : ComponentBase
    {
        [Inject] public IToastService ToastService { get; set; }
        [Inject] public IAuthService AuthService { get; set; }
        /// <summary>
        /// Expected to be the employee's mobile number. A blank value stops the request.
        /// </summary>
        [Parameter] public string Username { get; set; }
        [Parameter] public string ThemeColor { get; set; } = ScomsConfig.ColorPalette.Primary;
        [Parameter] public string TenantId { get; set; }
        /// <summary>
        /// Raised with true after a successful add and with false on cancel. A failed request
        /// raises nothing, so the dialog stays open.
        /// </summary>
        [Parameter] public EventCallback<bool> CloseDialog { get; set; }
        public string PrimaryBtnText { get; set; } = string.Empty;
        public bool DisablePrimaryBtn { get; set; }
        public DtoForUserRoles RolesOfEmployee { get; set; } = new DtoForUserRoles();
        /// <summary>
        /// Starts at the enum's default value and changes through the dropdown.
        /// </summary>
        public RolesOfUser SingleUserRole { get; set; }

        protected override void OnInitialized()
        {
            PrimaryBtnText = "Add";
            DisablePrimaryBtn = false;
        }
        /// <summary>
        /// Status false is the Cancel path, so no request is sent.
        /// </summary>
        private async Task RoleSubmitAsync(bool status)
        {
            if (!status)
            {
                await CloseDialog.InvokeAsync(false).ConfigureAwait(false);
                return;
            }
            try
            {
                PrimaryBtnText = "Processing...";
                DisablePrimaryBtn = true;
                if (string.IsNullOrWhiteSpace(Username))
                {
                    ToastService.ShowError("Invalid username! The username needs to be a valid mobile number", true);
                    // The finally block still runs, so the button is re-enabled and shows "Add"
                    // again.
                    return;
                }
                RolesOfEmployee.UserName = Username;
                RolesOfEmployee.TenantId = TenantId;
                // The selected role is the only entry in the list that is sent.
                RolesOfEmployee.UserRoles = new List<RolesOfUser>(1) { SingleUserRole };
                var response = await AuthService.AddUserRolesAsync(RolesOfEmployee).ConfigureAwait(false);
                var context = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    ToastService.ShowSuccess("Role Added Successfully");
                    // InvokeAsync runs the parent callback through this component's renderer
                    // context, since ConfigureAwait(false) above may have resumed the code
                    // elsewhere.
                    await InvokeAsync(() => CloseDialog.InvokeAsync(true)).ConfigureAwait(false);
                }
                else
                {
                    // A body that is not JSON of this shape makes Deserialize throw, and the
                    // general catch shows that exception's message.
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
                // Runs on every path, including success, so the button always comes back enabled
                // with "Add".
                DisablePrimaryBtn = false;
                PrimaryBtnText = "Add";
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ScomsDialog>(0);
            builder.AddComponentParameter(1, "ShowDialog", true);
            builder.AddComponentParameter(2, "PrimaryButtonText", PrimaryBtnText);
            builder.AddComponentParameter(3, "SecondaryButtonText", "Cancel");
            // Any role whose numeric value is at or below Select counts as no choice and keeps the
            // button disabled.
            builder.AddComponentParameter(4, "DisablePrimaryButton", DisablePrimaryBtn || SingleUserRole <= RolesOfUser.Select);
            builder.AddComponentParameter(5, "ShowAsPanel", true);
            builder.AddComponentParameter(6, "Width", "300px");
            builder.AddComponentParameter(7, "ThemeColor", ThemeColor);
            builder.AddComponentParameter(8, "OnClose", EventCallback.Factory.Create<bool>(this, RoleSubmitAsync));
            builder.AddAttribute(9, "Title", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(10, "Add Role");
            }));
            builder.AddAttribute(11, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<ScomsDropdownList<RolesOfUser, string>>(12);
                contentBuilder.AddComponentParameter(13, "Label", "Roles");
                contentBuilder.AddComponentParameter(14, "EnableRequiredSymbol", true);
                contentBuilder.AddComponentParameter(15, "EnableFilter", true);
                contentBuilder.AddComponentParameter(16, "FloatingLabel", true);
                // Items are enum names, so parsing each one back succeeds because every name comes
                // from Enum.GetNames.
                contentBuilder.AddComponentParameter(17, "GetItemValue", new Func<string, RolesOfUser>(item => Enum.Parse<RolesOfUser>(item)));
                contentBuilder.AddComponentParameter(18, "GetItemText", new Func<string, string>(item => item.ToString()));
                contentBuilder.AddComponentParameter(19, "Placeholder", "Roles");
                // Every name in the enum is listed, Select included.
                contentBuilder.AddComponentParameter(20, "DataSource", Enum.GetNames<RolesOfUser>());
                contentBuilder.AddComponentParameter(21, "SelectedValue", SingleUserRole);
                // An EventCallback created with this component as receiver re-renders it after the
                // assignment, so the disabled check above sees the new role.
                contentBuilder.AddComponentParameter(22, "SelectedValueChanged", EventCallback.Factory.Create<RolesOfUser>(this, value => SingleUserRole = value));
                contentBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
