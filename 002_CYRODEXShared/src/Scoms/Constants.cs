namespace CYRODEX.Shared.Scoms;

/// <summary>
/// Result words the examination screens compare with and show, and role names they check.
/// </summary>
public static class Constants
{
    public const string Pass = "Pass";
    public const string Fail = "Fail";
    public const string Teacher = "Teacher";
    public const string Admin = "School Admin";
}
