namespace CYRODEX.Shared.Scoms;

/// <summary>
/// Menu urls sent with requests whose menu is fixed by the screen rather than by the route.
/// </summary>
public static class eMenuUrl
{
    public const string StudentRegistration = "studentregistration";
}
