using System.Globalization;

namespace Allevik.Scoms.Shared.Helper;

public static class CaseHelper
{
    /// <summary>
    /// "ram BAHADUR" gives "Ram Bahadur"; null stays null.
    /// </summary>
    public static string ToTitleCase(string text) => text is null ? null! : CultureInfo.InvariantCulture.TextInfo.ToTitleCase(text.ToLowerInvariant());
}
