namespace CYRODEX.Shared.Scoms;

/// <summary>
/// Result words the examination screens compare with and show.
/// </summary>
public static class Constants
{
    public const string Pass = "Pass";
    public const string Fail = "Fail";
}
