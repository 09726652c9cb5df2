/*
 * Builds the Blazor markup for one student transaction row: a Receipt badge for Ref "P" or an
 * Invoice badge for Ref "B", the remarks, the save date, an amount and a column of icon buttons.
 * RenderTransactionItem lays out the row and either inserts the full action set from
 * BuildTransactionActions or a single chevron view button, depending on ShowActionButtons.
 * RenderTransactionActions emits the same actions plus a reverse button that AuthorizeView shows
 * only to the "Transaction Reverse" role. Every button is produced by AddIconButton. Visibility
 * depends on sub-menu permissions, ShowStaticActionsOnly, the Posted flag, user roles and whether
 * the signed-in organization is the configured dev tenant.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Shared;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using NepDate;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Utilities;

namespace Allevik.Scoms.Students.Components.StudentProfile;

public partial class StudentProfileTransactionComponent : ComponentBase
{
    /// <summary>
    /// Shared borderless style for the icon buttons; the delete button swaps brand-color for
    /// text-danger.
    /// </summary>
    private const string ActionButtonClass = "m-0 p-0 border-0 brand-color";

    private RenderFragment RenderTransactionItem(DtoForStudentTransactions context) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex gap-2 align-items-center py-2");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "flex-grow-1");
        builder.OpenElement(4, "div");
        // The badge is picked by comparing Ref with the enum member names, so a Ref that matches
        // neither leaves this div empty.
        if (context.Ref == IntimationType.P.ToString())
        {
            builder.AddMarkupContent(5, "<span class=\"badge bg-danger\">Receipt</span>");
        }
        if (context.Ref == IntimationType.B.ToString())
        {
            builder.AddMarkupContent(6, "<span class=\"badge bg-primary\">Invoice</span>");
        }
        builder.CloseElement();
        builder.OpenElement(7, "p");
        builder.AddContent(8, context?.Remarks);
        builder.CloseElement();
        builder.OpenElement(9, "p");
        builder.OpenElement(10, "strong");
        builder.AddContent(11, context?.SaveDate);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "d-flex align-items-end flex-column gap-1");
        builder.OpenElement(14, "div");
        // Both branches write into the same wrapper div, so the layout is the same whether the
        // full action set or the single chevron button is shown.
        if (ShowActionButtons)
        {
            // The region gives BuildTransactionActions its own sequence-number space, so its
            // numbers 0 to 34 cannot clash with the outer numbers.
            builder.OpenRegion(15);
            BuildTransactionActions(builder, context);
            builder.CloseRegion();
        }
        else
        {
            // Uses sequences 20 to 24, because AddIconButton consumes five consecutive numbers.
            AddIconButton(builder, 20, ActionButtonClass, "View Transaction",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => TransactionDetailsAsync(context.MasterId, context.Ref, context.ClassId)),
                "fa fa-angle-right");
        }
        builder.CloseElement();

        builder.OpenElement(30, "div");
        // Receipts show the credit amount in red; any other Ref, invoices included, shows the
        // debit amount.
        if (context.Ref == IntimationType.P.ToString())
        {
            builder.OpenElement(31, "p");
            builder.AddAttribute(32, "class", "text-danger");
            builder.AddContent(33, context?.CrAmount);
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(34, "p");
            builder.AddAttribute(35, "class", "brand-color");
            builder.AddContent(36, context?.DrAmount);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    };

    private RenderFragment RenderTransactionActions(object context) => builder =>
    {
        // The list hands over an untyped item, so it is cast back to the transaction DTO here.
        var transaction = context as DtoForStudentTransactions;

        builder.OpenRegion(0);
        BuildTransactionActions(builder, transaction!);
        builder.CloseRegion();

        // AuthorizeView renders the Authorized fragment only for users in the "Transaction
        // Reverse" role. Users without that role get no reverse button.
        builder.OpenComponent<AuthorizeView>(1);
        builder.AddComponentParameter(2, "Roles", "Transaction Reverse");
        builder.AddAttribute(3, "Authorized", (RenderFragment<AuthenticationState>)(auth => reverseBuilder => BuildReverseAction(reverseBuilder, transaction!)));
        builder.CloseComponent();
    };

    private void BuildTransactionActions(RenderTreeBuilder builder, DtoForStudentTransactions transaction)
    {
        // The view button appears with View permission, or always in static-actions mode.
        if (HasSubMenuPermission(PermissionType.View) || ShowStaticActionsOnly)
        {
            AddIconButton(builder, 0, ActionButtonClass, "View Transaction",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => TransactionDetailsAsync(transaction.MasterId, transaction.Ref, transaction.ClassId)),
                "fa fa-eye");
        }

        // Editing a fee payment needs the "Orgn Admin" role and Delete permission. It is offered
        // only for unposted receipts ("P") outside static mode.
        if (UserRoles.Contains("Orgn Admin")
            && HasSubMenuPermission(PermissionType.Delete)
            && !transaction.Posted
            && !ShowStaticActionsOnly
            && transaction.Ref == "P")
        {
            AddIconButton(builder, 10, ActionButtonClass, "Edit Fee Payment",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowFeePaymentDialogForEditAsync(transaction.MasterId, transaction.ClassId)),
                "fa fa-edit");
        }

        // Deletion is offered only for unposted transactions, and only when the user's
        // organization is the dev tenant.
        if (HasSubMenuPermission(PermissionType.Delete)
            && !transaction.Posted
            && !ShowStaticActionsOnly
            && IsDevTenant())
        {
            // Start sequences are spaced 10 apart, which leaves room for the five numbers each
            // button uses.
            AddIconButton(builder, 20, "m-0 p-0 border-0 text-danger", "Delete Transaction",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDeleteTransactionConfirmation(transaction)),
                "fa fa-trash");
        }

        // Editing an invoice needs Update permission and the dev tenant. It applies only to
        // unposted "B" transactions outside static mode.
        if (HasSubMenuPermission(PermissionType.Update)
            && !transaction.Posted
            && !ShowStaticActionsOnly
            && IsDevTenant()
            && transaction.Ref == "B")
        {
            AddIconButton(builder, 30, ActionButtonClass, "Edit Invoice",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowMiscInvoiceDialogForEditAsync(transaction.MasterId, transaction.ClassId)),
                "fa fa-edit");
        }
    }

    private void BuildReverseAction(RenderTreeBuilder builder, DtoForStudentTransactions transaction)
    {
        // Only invoices and receipts can be reversed; other Ref values render nothing inside the
        // authorized fragment.
        if (transaction.Ref == IntimationType.B.ToString() || transaction.Ref == IntimationType.P.ToString())
        {
            AddIconButton(builder, 0, ActionButtonClass, "Reverse Transaction",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenReverseTransactionPanel(transaction)),
                "fa fa-rotate-left");
        }
    }

    /// <summary>
    /// Uses sequence through sequence+4. For example, a start of 10 takes 10 to 14, so callers must
    /// space their calls at least five apart.
    /// </summary>
    private void AddIconButton(RenderTreeBuilder builder, int sequence, string buttonClass, string title, EventCallback<MouseEventArgs> onClick, string iconClass)
    {
        builder.OpenComponent<ScomsButton>(sequence);
        builder.AddComponentParameter(sequence + 1, "ButtonClass", buttonClass);
        builder.AddComponentParameter(sequence + 2, "Title", title);
        builder.AddComponentParameter(sequence + 3, "OnClick", onClick);
        builder.AddAttribute(sequence + 4, "ChildContent", (RenderFragment)(iconBuilder =>
        {
            // The child fragment has its own builder, so restarting the sequence at 0 is fine
            // here.
            iconBuilder.AddMarkupContent(0, $"<i class=\"{iconClass}\"></i>");
        }));
        builder.CloseComponent();
    }

    private bool HasSubMenuPermission(PermissionType permission)
    {
        DtoForMenuDetails? menu = SubMenu;
        // Comparing with true turns a null SubMenu or a null permission list into false rather
        // than an error.
        return menu?.OperationPermissions?.Contains(permission) == true;
    }

    private bool IsDevTenant()
    {
        // Guid.Parse throws if the configured value is not a valid GUID. A null AuthResponse makes
        // the comparison false.
        var devTenantId = Guid.Parse(ScomsConfig.DevTenantId);
        return AuthResponse?.OrgnId == devTenantId;
    }
}
