using Allevik.Scoms.Shared.Dtos;

namespace Allevik.Scoms.Shared.Services;

/// <summary>
/// Keeps the student grid's filter for the session, so the grid opens again as it was left;
/// OnChange is raised after every change.
/// </summary>
public class StudentGridStateHandler
{
    public event Action? OnChange;

    public StudentGridFilterDto StudentGridFilter { get; private set; } = new();

    public void SetStudentGridFilter(StudentGridFilterDto studentGridFilter)
    {
        StudentGridFilter = studentGridFilter;
        OnChange?.Invoke();
    }
}
