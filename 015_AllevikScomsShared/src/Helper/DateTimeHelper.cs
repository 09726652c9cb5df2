namespace Allevik.Scoms.Shared.Helper;

public static class DateTimeHelper
{
    /// <summary>
    /// How long ago a local time was: "Just now", "5 minutes ago", "2 hours ago", "3 days ago", or the
    /// date itself after a week.
    /// </summary>
    public static string TimeCalculation(DateTime localDateTime)
    {
        var elapsed = DateTime.Now - localDateTime;
        if (elapsed.TotalMinutes < 1) return "Just now";
        if (elapsed.TotalHours < 1) return $"{(int)elapsed.TotalMinutes} minute{((int)elapsed.TotalMinutes == 1 ? "" : "s")} ago";
        if (elapsed.TotalDays < 1) return $"{(int)elapsed.TotalHours} hour{((int)elapsed.TotalHours == 1 ? "" : "s")} ago";
        if (elapsed.TotalDays < 7) return $"{(int)elapsed.TotalDays} day{((int)elapsed.TotalDays == 1 ? "" : "s")} ago";
        return StringHelper.GetScomsDateTimeFormat(localDateTime);
    }
}
