/*
 * On initialization, loads the year list, office details and organisation auth response from
 * browser local storage under the keys "years", "officeDetails" and "orgnInfo", and exposes them
 * as properties.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;

namespace Allevik.Scoms.Shared.Components.Layouts;

public partial class Footer
{
    [Inject] public ILocalStorageService LocalStorageService { get; set; }
    public List<DtoForYear> Years { get; set; }
    public DtoForOfficeDetail OfficeDetails { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // The three reads run one after another. Until they finish, the properties stay null, so
        // anything reading them during the first render must tolerate null.
        Years = await LocalStorageService.GetItemAsync<List<DtoForYear>>("years").ConfigureAwait(false);
        OfficeDetails = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
        AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
    }

    public bool ShowAppUpdateInfoPanel { get; set; }
    public DtosForOrgnAuthResponse AuthResponse { get; set; }
}
