using Blazored.LocalStorage;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared.Constants;

namespace Allevik.Scoms.Shared.Services;

/// <summary>
/// Hands values (the chosen student, employee or parent id...) from one page to the next through
/// local storage, so the page that opens reads what the page before it stored.
/// </summary>
public class StateContainerService(ILocalStorageService localStorageService)
{
    public async Task SetValueAsync(string key, string value)
    {
        await localStorageService.SetItemAsStringAsync(key, value).ConfigureAwait(false);
    }

    public async Task<string?> GetValueAsync(string key)
    {
        return await localStorageService.GetItemAsStringAsync(key).ConfigureAwait(false);
    }

    /// <summary>
    /// Reads the signed-in office's values again: the organisation, the user's year, the office
    /// details and the office id.
    /// </summary>
    public async Task<(DtosForOrgnAuthResponse? AuthResponse, short YearId, DtoForOfficeDetail? OfficeDetail, short OfficeId)> ReloadOfficeParameter()
    {
        var authResponse = await localStorageService.GetItemAsync<DtosForOrgnAuthResponse>(LocalStorageConstant.OrgnInfo).ConfigureAwait(false);
        var yearId = await localStorageService.GetItemAsync<short>(LocalStorageConstant.UserYear).ConfigureAwait(false);
        var officeDetail = await localStorageService.GetItemAsync<DtoForOfficeDetail>(LocalStorageConstant.OfficeDetails).ConfigureAwait(false);
        var officeId = await localStorageService.GetItemAsync<short>(LocalStorageConstant.OfficeId).ConfigureAwait(false);
        return (authResponse, yearId, officeDetail, officeId);
    }

    /// <summary>
    /// After a student is saved, the profile opened next shows that student.
    /// </summary>
    public void GetUpdatedStudentInfo(int studentId)
    {
        _ = SetValueAsync(LocalStorageConstant.StudentId, studentId.ToString());
    }
}
