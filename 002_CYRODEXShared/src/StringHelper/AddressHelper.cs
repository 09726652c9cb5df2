using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.StringHelper;

public static class AddressHelper
{
    /// <summary>
    /// Tole, municipality with ward, district and zone, leaving out the empty parts; a reverse
    /// formatted tenant gets the same parts from zone down to tole.
    /// </summary>
    public static string GenerateAddress(string? zoneName, string? districtName, string? vdcName, string? wardNo, string? tole, FormattingDirection direction)
    {
        var vdc = string.IsNullOrWhiteSpace(wardNo) || wardNo == "0" ? vdcName : $"{vdcName}-{wardNo}";
        var parts = new[] { tole, vdc, districtName, zoneName }.Where(x => !string.IsNullOrWhiteSpace(x));
        return string.Join(", ", direction == FormattingDirection.ReverseFormatted ? parts.Reverse() : parts);
    }
}
