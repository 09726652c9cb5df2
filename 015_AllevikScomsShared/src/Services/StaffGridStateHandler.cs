using Allevik.Scoms.Shared.Dtos;

namespace Allevik.Scoms.Shared.Services;

/// <summary>
/// Keeps the staff grid's filter (office, job status, columns) for the session, so the grid opens
/// again as it was left; OnChange is raised after every change.
/// </summary>
public class StaffGridStateHandler
{
    public event Action? OnChange;

    public StaffGridFilterDto StaffGridFilter { get; private set; } = new();

    public void SetStudentGridFilter(StaffGridFilterDto staffGridFilter)
    {
        StaffGridFilter = staffGridFilter;
        OnChange?.Invoke();
    }
}
