namespace Allevik.Scoms.Shared.Helper;

/// <summary>
/// The office's roll number settings: whether a student's roll number may be edited, and, per class
/// range (1-2, 3-10, 11-12), whether roll numbers run per year, which locks the field. All off until set.
/// </summary>
public static class OfficeConfigurationHelper
{
    public static bool ShowEditRollNo { get; set; }
    public static bool LnrAsPerYear { get; set; }
    public static bool EnrAsPerYear { get; set; }
    public static bool PlusTwoAsPerYear { get; set; }
}
