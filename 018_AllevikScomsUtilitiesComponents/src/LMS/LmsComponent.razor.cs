/*
 * Loads the organization auth response stored in browser local storage under the "orgnInfo" key
 * when the component initializes. It raises a spinner flag around the read and shows any failure
 * as an error toast.
 */
using System;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.UI.Components.Interface;
using CYRODEX.Shared.Dtos.Auth;

namespace Allevik.Scoms.Utilities.Components.LMS;

public partial class LmsComponent : ComponentBase
{
    #region Injects
    [Inject] public ILocalStorageService LocalStorageService { get; set; } = default!;
    [Inject] public IToastService ToastService { get; set; } = default!;
    #endregion
    #region Parameters
    [Parameter]
    public Guid SubMenuId { get; set; } = default!;
    [Parameter]
    public string ApplicationUrl { get; set; } = default!;
    [Parameter]
    public string MenuUrl { get; set; } = default!;
    #endregion
    #region Properties
    public DtosForOrgnAuthResponse AuthResponse { get; set; } = default!;
    public bool ShowSpinner { get; set; } = default!;
    #endregion
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            // This runs whether the read succeeds or throws, so the spinner flag is cleared on
            // both paths and AuthResponse keeps its previous value on failure.
            ShowSpinner = false;
        }
    }
}
