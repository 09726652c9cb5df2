using Blazored.LocalStorage;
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
    /// After a student is saved, the profile opened next shows that student.
    /// </summary>
    public void GetUpdatedStudentInfo(int studentId)
    {
        _ = SetValueAsync(LocalStorageConstant.StudentId, studentId.ToString());
    }
}
