/*
 * A Blazor page at /register/user, shown inside AuthLayout, that holds registration state: client
 * entries, parent and staff details, a validation response and flags for which section appears.
 * Its initialization does no work.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;

namespace Allevik.Scoms.Auth.Pages;

[Layout(typeof(Layout.AuthLayout))]
[Route("/register/user")]
public class UserRegisterPage : ComponentBase
{
    protected override async Task OnInitializedAsync()
    {
        // Awaits an already completed task, so initialization returns at once.
        await Task.CompletedTask.ConfigureAwait(false);
    }

    #region Variable

    public List<DtoForScomsClientRegister> ClientLists { get; set; }
    public DtoForScomsClientRegister ClientInfo { get; set; }
    public DtoForParentProfile ParentProfile { get; set; }
    /// <summary>
    /// Starts as a new instance, unlike the other DTO properties, which stay null until assigned.
    /// </summary>
    public CYRODEX.Shared.Dtos.Auth.DtoForUserRegister UserRegister { get; set; } = new();
    public DtoForUserValidationResponse UserValidationResponse { get; set; }
    public DtoForStaffInfo? EmployeeInfo { get; set; } = null;
    public string? MobileNo { get; set; } = null;
    public Guid TenantId { get; set; }
    public bool ShowSpinner { get; set; }
    public bool ShowEmployeeInfo { get; set; } = false;
    /// <summary>
    /// The only value a parent component can pass in; it defaults to an empty string.
    /// </summary>
    [Parameter]
    public string? Disabled { get; set; } = string.Empty;
    public bool ShowStudentList { get; set; } = false;
    /// <summary>
    /// Only the validation section starts visible; the employee, student list and registration form
    /// flags start false.
    /// </summary>
    public bool ShowValidation { get; set; } = true;
    public bool ShowUserRegistrationForm { get; set; } = false;
    private bool _loading;
    #endregion Variable
}
