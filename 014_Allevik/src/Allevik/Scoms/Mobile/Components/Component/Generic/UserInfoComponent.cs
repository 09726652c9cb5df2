/*
 * Renders the signed-in user's profile card, choosing an employee layout or a parent layout by
 * ScomsMobileConfig.MobileUserType. On initialization it reads the stored organisation auth
 * response from local storage. For the Parent type only, it also fetches the parent profile
 * through IParentClient. A skeleton shows while this runs, and any exception is reported as a
 * toast. Staff and StaffAndParent read employee fields from the auth response; every other type,
 * Student included, takes the parent layout.
 */
using System;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Mobile.Config;
using Allevik.Scoms.Mobile.Enum;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Persona;
using Allevik.Scoms.Shared.Components.Skeleton;

namespace Allevik.Scoms.Mobile.Components.Component.Generic;

public class UserInfoComponent : ComponentBase
{
    private const string StaffIconColumnMarkup =
        "<div><p class=\"text-white\"><i class=\"fa-solid fa-crosshairs\"></i></p>\n" +
        "<p class=\"text-white\"><i class=\"fa-solid fa-building\"></i></p>\n" +
        "<p class=\"text-white\"><i class=\"fa fa-envelope\"></i></p></div>\n";

    private const string ParentIconColumnMarkup =
        "<div><p class=\"text-white\"><i class=\"fa fa-phone\"></i></p>\n" +
        "<p class=\"text-white\"><i class=\"fa fa-envelope\"></i></p></div>\n";

    [Inject]
    public required IToastService ToastService { get; set; }

    [Inject]
    public required ILocalStorageService LocalStorageService { get; set; }

    [Inject]
    public required IParentClient ParentClient { get; set; }

    [Parameter]
    public DtosForOrgnAuthResponse? AuthResponse { get; set; }
    /// <summary>
    /// Loaded only when MobileUserType is Parent. For Student, which also takes the parent layout,
    /// it stays null and the card shows blank fields.
    /// </summary>
    public DtoForParent? Parent { get; set; }
    /// <summary>
    /// Set true on entering OnInitializedAsync and cleared in finally, whether loading succeeds or
    /// fails.
    /// </summary>
    public bool ShowSpinner { get; set; }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            // The stored value replaces whatever AuthResponse was passed in as a parameter.
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
            if(ScomsMobileConfig.MobileUserType is MobileUserType.Parent)
            {
                // If the stored response has no parent id, .Value throws
                // InvalidOperationException. The catch shows it as a toast and Parent stays null.
                Parent = await ParentClient.ParentProfileAsync((AuthResponse?.Parent?.ParentId)!.Value).ConfigureAwait(false);
            }
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        } finally { ShowSpinner = false; }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Blazor renders once while the initialization is awaited and again when it completes, by
        // which time finally has cleared the flag.
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSkeleton>(0);
            builder.AddComponentParameter(1, "Height", "200px");
            builder.CloseComponent();
            return;
        }

        // StaffAndParent users see only the employee card, never the parent one.
        if ((ScomsMobileConfig.MobileUserType == MobileUserType.Staff) || (ScomsMobileConfig.MobileUserType == MobileUserType.StaffAndParent))
        {
            var employee = AuthResponse?.EmployeeInfo;

            // OpenCard uses sequence numbers 10 to 18, so the content after it starts at 20. The
            // parent branch uses 60 to 68 and starts at 70, so the two branches never share
            // numbers.
            OpenCard(builder, 10);

            builder.OpenElement(20, "h6");
            builder.AddAttribute(21, "class", "text-white mb-1");
            builder.AddContent(22, employee?.DisplayName);
            builder.CloseElement();

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "d-flex gap-1");
            builder.AddMarkupContent(25, StaffIconColumnMarkup);
            builder.OpenElement(26, "div");
            AddWhiteLine(builder, 30, employee?.PositionName);
            AddWhiteLine(builder, 35, employee?.DepartmentName);
            AddWhiteLine(builder, 40, employee?.Email);
            builder.CloseElement();
            builder.CloseElement();

            // Closes the flex-grow column opened by OpenCard, so the avatar column sits beside the
            // text inside the flex row.
            builder.CloseElement();

            builder.OpenElement(45, "div");
            // A missing or blank ProfilePicture gives an empty ImageUrl rather than the bare base
            // URL.
            string photoUrl = string.IsNullOrWhiteSpace(employee?.ProfilePicture) ? "" : ScomsConfig.EmployeeProfilePictureBaseUrl + employee?.ProfilePicture;
            builder.OpenComponent<ScomsPersona>(46);
            builder.AddComponentParameter(47, "Size", "60px");
            builder.AddComponentParameter(48, "FontSize", "25px");
            builder.AddComponentParameter(49, "BackgroundColor", ScomsConfig.ColorPalette?.Secondary);
            builder.AddComponentParameter(50, "Color", "black");
            builder.AddComponentParameter(51, "ImageUrl", photoUrl);
            // A null name adds nothing, since concatenating null yields an empty string; with both
            // names null, Initials is empty.
            builder.AddComponentParameter(52, "Initials", employee?.FirstName?.Substring(0, 1) + employee?.LastName?.Substring(0, 1));
            builder.CloseComponent();
            builder.CloseElement();

            CloseCard(builder);
        }
        else
        {
            OpenCard(builder, 60);

            builder.OpenElement(70, "h6");
            builder.AddAttribute(71, "class", "text-white mb-1");
            builder.AddContent(72, Parent?.PFirstName + " " + Parent?.PLastName);
            builder.CloseElement();

            builder.OpenElement(73, "div");
            builder.AddAttribute(74, "class", "d-flex gap-1");
            builder.AddMarkupContent(75, ParentIconColumnMarkup);
            builder.OpenElement(76, "div");
            AddWhiteLine(builder, 80, Parent?.MobileNo);
            AddWhiteLine(builder, 85, Parent?.Email);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(90, "div");
            // No ImageUrl is passed for parents; only initials are supplied.
            builder.OpenComponent<ScomsPersona>(91);
            builder.AddComponentParameter(92, "Size", "60px");
            builder.AddComponentParameter(93, "FontSize", "25px");
            builder.AddComponentParameter(94, "BackgroundColor", ScomsConfig.ColorPalette?.Secondary);
            builder.AddComponentParameter(95, "Color", "black");
            builder.AddComponentParameter(96, "Initials", Parent?.PFirstName?.Substring(0, 1) + Parent?.PLastName?.Substring(0, 1));
            builder.CloseComponent();
            builder.CloseElement();

            CloseCard(builder);
        }
    }

    /// <summary>
    /// Opens four nested divs: the coloured card, its body, the flex row and the flex-grow text
    /// column, using sequence through sequence + 8. Callers close the innermost column themselves
    /// before adding the avatar, then call CloseCard for the remaining three.
    /// </summary>
    private static void OpenCard(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence + 1, "class", "card mb-2");
        builder.AddAttribute(sequence + 2, "style", "background-color: " + ScomsConfig.ColorPalette?.Primary);
        builder.OpenElement(sequence + 3, "div");
        builder.AddAttribute(sequence + 4, "class", "card-body p-3");
        builder.OpenElement(sequence + 5, "div");
        builder.AddAttribute(sequence + 6, "class", "d-flex gap-2 align-items-center");
        builder.OpenElement(sequence + 7, "div");
        builder.AddAttribute(sequence + 8, "class", "flex-grow-1");
    }

    private static void CloseCard(RenderTreeBuilder builder)
    {
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private static void AddWhiteLine(RenderTreeBuilder builder, int sequence, string? text)
    {
        builder.OpenElement(sequence, "p");
        builder.AddAttribute(sequence + 1, "class", "text-white");
        builder.AddContent(sequence + 2, text);
        builder.CloseElement();
    }
}
