/*
 * Supplies the student profile component's fixed render fragments (Font Awesome icons, menu and
 * merge-dialog labels, and the three-column merge grid) plus helpers that format parent choices,
 * render one submenu entry for the current layout, and record a receipt reprint. The static
 * fragments are built once per type and shared by every instance. SubMenuContent instead reads the
 * instance flags ShowMenuLabel and IsMobileDevice whenever it renders. UpdateReceiptRePrint builds
 * a reprint DTO from a transaction response and the signed-in staff member, then hands the client
 * call to a background task without awaiting it.
 */
using Microsoft.AspNetCore.Components;
using System;
using System.Threading.Tasks;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Dtos.Scoms;
using Allevik.Scoms.Shared.Helper;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.UI.Components.Interface;
using System.Net.Http;
using System.Linq;
using Microsoft.AspNetCore.Components.Web;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Students.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Components.Rendering;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Tooltip;


namespace Allevik.Scoms.Students.Components.StudentProfile
{
    public partial class StudentProfileComponent : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Icon fragments write raw HTML through AddMarkupContent, so the class string reaches the
        /// page unescaped; the label fragments below use AddContent, which renders plain text.
        /// </summary>
        private static readonly RenderFragment MenuIcon = builder =>
            builder.AddMarkupContent(0, "<i class=\"fa fa-bars\"></i>");

        private static readonly RenderFragment RefreshIcon = builder =>
            builder.AddMarkupContent(0, "<i class=\"fa fa-refresh\"></i>");

        private static readonly RenderFragment ShareIcon = builder =>
            builder.AddMarkupContent(0, "<i class=\"fa fa-share\"></i>");

        private static readonly RenderFragment ViewIcon = builder =>
            builder.AddMarkupContent(0, "<i class=\"fa fa-eye\"></i>");

        private static readonly RenderFragment WhatsAppIcon = builder =>
            builder.AddMarkupContent(0, "<i class=\"fa-brands fa-square-whatsapp\"></i>");

        private static readonly RenderFragment SmsIcon = builder =>
            builder.AddMarkupContent(0, "<i class=\"fa-solid fa-comment-sms\"></i>");

        private static readonly RenderFragment UpdateStatusLabel = builder =>
            builder.AddContent(0, "Update Status");

        private static readonly RenderFragment MonthResetLabel = builder =>
            builder.AddContent(0, "Month Reset");

        private static readonly RenderFragment MergeParentsLabel = builder =>
            builder.AddContent(0, "Merge Parents");

        private static readonly RenderFragment MergeConfirmationTitle = builder =>
            builder.AddContent(0, "Confirmation");

        private static readonly RenderFragment MergeConfirmationMessage = builder =>
            builder.AddMarkupContent(0, "<p>Are you sure you want to merge the parents?</p>");

        private static readonly RenderFragment MergeParentStudentColumns = builder =>
        {
            // Sequence numbers are constant literals that keep counting up through the nested
            // fragment (0 to 10), so the renderer's diff sees the same structure on every render.
            builder.OpenComponent<GridColumns>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(columns =>
            {
                // Each column pairs a visible heading with a Field string naming the bound
                // property on the grid's rows.
                columns.OpenComponent<GridColumn>(2);
                columns.AddComponentParameter(3, "Heading", "Student ID");
                columns.AddComponentParameter(4, "Field", "StudentID");
                columns.CloseComponent();
                columns.OpenComponent<GridColumn>(5);
                columns.AddComponentParameter(6, "Heading", "First Name");
                columns.AddComponentParameter(7, "Field", "FirstName");
                columns.CloseComponent();
                columns.OpenComponent<GridColumn>(8);
                columns.AddComponentParameter(9, "Heading", "Last Name");
                columns.AddComponentParameter(10, "Field", "LastName");
                columns.CloseComponent();
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Builds the option text for a parent, e.g. FatherName "A", MotherName "B", MobileNo "123"
        /// gives "A/B (123)"; a null part becomes empty under string concatenation.
        /// </summary>
        private static string ParentDisplayText(DtoForParentDashboard item) =>
            item.FatherName + "/" + item.MotherName + " (" + item.MobileNo + ")";

        /// <summary>
        /// The option value is the numeric ParentId, while ParentDisplayText supplies what the user
        /// reads.
        /// </summary>
        private static int ParentValue(DtoForParentDashboard item) => item.ParentId;

        /// <summary>
        /// Picks one of three layouts per render, and the branches use disjoint sequence numbers so
        /// switching layouts is not mistaken for an edit of the same elements; a null submenu
        /// yields null class and text through the ?. accesses.
        /// </summary>
        private RenderFragment SubMenuContent(DtoForSubMenus submenu) => builder =>
        {
            if (ShowMenuLabel)
            {
                // With labels on, the icon is followed by the display name in a span with the ms-1
                // start margin.
                builder.OpenElement(0, "i");
                builder.AddAttribute(1, "class", submenu?.Icon);
                builder.CloseElement();
                builder.OpenElement(2, "span");
                builder.AddAttribute(3, "class", "ms-1");
                builder.AddContent(4, submenu?.DisplayName);
                builder.CloseElement();
            }
            else if (IsMobileDevice)
            {
                // On mobile, only the bare icon is shown, with no label and no tooltip.
                builder.OpenElement(5, "i");
                builder.AddAttribute(6, "class", submenu?.Icon);
                builder.CloseElement();
            }
            else
            {
                // On desktop without labels, the icon is wrapped in a tooltip that shows the
                // submenu Title to its right.
                builder.OpenComponent<ScomsTooltip>(7);
                builder.AddComponentParameter(8, "Title", submenu?.Title);
                builder.AddComponentParameter(9, "Position", TooltipPosition.Right);
                builder.AddAttribute(10, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(11, "i");
                    content.AddAttribute(12, "class", submenu?.Icon);
                    content.CloseElement();
                }));
                builder.CloseComponent();
            }
        };

        private void UpdateReceiptRePrint(Response response)
        {
            try
            {
                // Both user fields take the current staff ID and fall back to 0 when no employee
                // info is loaded; DateTime is UtcNow formatted with the current culture.
                var rePrintUpdate = new DtoForRePrintUpdate
                {
                    StudentId = Id,
                    MasterId = (int)response?.ReceiptId,
                    UserId = AuthResponse?.EmployeeInfo?.StaffId ?? 0,
                    PUserId = AuthResponse?.EmployeeInfo?.StaffId ?? 0,
                    DateTime = System.DateTime.UtcNow.ToString(),
                    PCount = (short)response.IntimationInfo?.StudentInfos?.FirstOrDefault()?.IntimationMaster?.PCount,
                    IntimationType = IntimationType.Receipt
                };
                // The update runs on a thread-pool task that nobody awaits, so the method returns
                // before the request ends and the catch blocks below cover only building the DTO
                // and scheduling the task.
                Task.Run(async () => await TransactionClient.UpdateTransactionRePrintAsync(rePrintUpdate).ConfigureAwait(false));
            }
            catch (HttpRequestException ex)
            {
                // HTTP failures go to the shared handler with the toast service; any other
                // exception shows its message as an error toast.
                HandleException.HttpRequestException(ex, ToastService, null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true, null);
            }
        }
    }
}
