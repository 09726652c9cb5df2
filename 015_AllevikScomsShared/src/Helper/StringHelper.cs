using System.Globalization;
using NepDate;

namespace Allevik.Scoms.Shared.Helper;

/// <summary>
/// Text helpers for the screens: dates in Bikram Sambat, amounts in words, name and password checks.
/// </summary>
public static class StringHelper
{
    private static readonly string[] Units =
    [
        "", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten", "Eleven", "Twelve",
        "Thirteen", "Fourteen", "Fifteen", "Sixteen", "Seventeen", "Eighteen", "Nineteen"
    ];

    private static readonly string[] Tens = ["", "", "Twenty", "Thirty", "Forty", "Fifty", "Sixty", "Seventy", "Eighty", "Ninety"];

    public static NepaliDate FirstDateOfCurrentMonthInNepali()
    {
        var today = NepaliDate.Now;
        return new NepaliDate(today.Year, today.Month, 1);
    }

    /// <summary>
    /// True when the text holds letters and spaces only (no digits or signs).
    /// </summary>
    /// <summary>
    /// The text up to its first space, for example "Class Wise" gives "Class".
    /// </summary>
    public static string GetFirstWord(string? text) => text?.Trim().Split(' ')[0] ?? string.Empty;

    public static bool IsAlphabets(string? text) => string.IsNullOrEmpty(text) || text.All(c => char.IsLetter(c) || char.IsWhiteSpace(c));

    /// <summary>
    /// At least 8 characters with an uppercase and a lowercase letter, a digit and a special character.
    /// </summary>
    public static bool ValidatePassword(string? password) =>
        password is { Length: >= 8 }
        && password.Any(char.IsUpper)
        && password.Any(char.IsLower)
        && password.Any(char.IsDigit)
        && password.Any(c => !char.IsLetterOrDigit(c));

    /// <summary>
    /// A random password of the given length (at least 4) that passes ValidatePassword: one
    /// character of each kind, the rest from all of them, shuffled.
    /// </summary>
    public static string GenerateRandomPassword(int length)
    {
        string[] sets = ["ABCDEFGHJKLMNPQRSTUVWXYZ", "abcdefghijkmnpqrstuvwxyz", "23456789", "!@#$%&*?"];
        var all = string.Concat(sets);
        var chars = sets.Select(set => set[System.Security.Cryptography.RandomNumberGenerator.GetInt32(set.Length)])
            .Concat(Enumerable.Range(0, Math.Max(length, sets.Length) - sets.Length).Select(_ => all[System.Security.Cryptography.RandomNumberGenerator.GetInt32(all.Length)]))
            .ToArray();
        System.Security.Cryptography.RandomNumberGenerator.Shuffle(chars.AsSpan());
        return new string(chars);
    }

    /// <summary>
    /// Whole amount in words on the international scale, for example 1250 gives "One Thousand Two Hundred Fifty".
    /// </summary>
    public static string AmountToWords(long amount)
    {
        if (amount == 0) return "Zero";
        if (amount < 0) return "Minus " + AmountToWords(-amount);
        var parts = new List<string>();
        foreach (var (scale, name) in new[] { (1_000_000_000_000L, "Trillion"), (1_000_000_000L, "Billion"), (1_000_000L, "Million"), (1_000L, "Thousand") })
        {
            if (amount >= scale)
            {
                parts.Add(BelowThousand((int)(amount / scale)) + " " + name);
                amount %= scale;
            }
        }
        if (amount > 0) parts.Add(BelowThousand((int)amount));
        return string.Join(" ", parts);
    }

    /// <summary>
    /// Amount in words on the Nepali scale (lakh, crore) with rupees and paisa, for example "150000.50"
    /// gives "Rupees One Lakh Fifty Thousand and Fifty Paisa Only". Text that is not a number gives an
    /// empty string.
    /// </summary>
    public static string NepaliAmountToWords(string? amount)
    {
        if (!decimal.TryParse(amount, NumberStyles.Number, CultureInfo.InvariantCulture, out var value)) return string.Empty;
        var negative = value < 0;
        value = Math.Abs(value);
        var rupees = (long)Math.Truncate(value);
        var paisa = (int)Math.Round((value - rupees) * 100);
        var words = "Rupees " + (negative ? "Minus " : "") + NepaliScale(rupees);
        if (paisa > 0) words += " and " + BelowThousand(paisa) + " Paisa";
        return words + " Only";
    }

    /// <summary>
    /// "2081/04" (year and month number) gives "2081 Shrawan"; text in another form is returned as it is.
    /// </summary>
    public static string? YearMonthNumberToYearMonthName(string? yearMonth)
    {
        var parts = yearMonth?.Split('/', '-');
        if (parts is not { Length: 2 } || !int.TryParse(parts[1], out var month) || month is < 1 or > 12) return yearMonth;
        return $"{parts[0]} {(NepaliMonths)month}";
    }

    /// <summary>
    /// Bikram Sambat date with the time of day, for example "2081/04/15 10:30 AM".
    /// </summary>
    public static string GetScomsDateTimeFormat(DateTime dateTime) => $"{new NepaliDate(dateTime)} {dateTime.ToString("hh:mm tt", CultureInfo.InvariantCulture)}";

    /// <summary>
    /// Tole, municipality with ward, district and zone, leaving out the empty parts.
    /// </summary>
    public static string GenerateAddress(string? zoneName, string? districtName, string? vdcName, string? wardNo, string? tole)
    {
        var vdc = string.IsNullOrWhiteSpace(wardNo) || wardNo == "0" ? vdcName : $"{vdcName}-{wardNo}";
        return string.Join(", ", new[] { tole, vdc, districtName, zoneName }.Where(x => !string.IsNullOrWhiteSpace(x)));
    }

    /// <summary>
    /// How far an event day is from today: "Tomorrow", "In 5 days", "Yesterday", "3 days ago".
    /// </summary>
    public static string GetTimeCalculation(NepaliDate eventDate)
    {
        var days = (int)Math.Round((eventDate.EnglishDate.Date - NepaliDate.Now.EnglishDate.Date).TotalDays);
        return days switch
        {
            0 => "Today",
            1 => "Tomorrow",
            -1 => "Yesterday",
            > 1 => $"In {days} days",
            _ => $"{-days} days ago"
        };
    }

    private static string NepaliScale(long amount)
    {
        if (amount == 0) return "Zero";
        var parts = new List<string>();
        if (amount >= 10_000_000)
        {
            parts.Add(NepaliScale(amount / 10_000_000) + " Crore");
            amount %= 10_000_000;
        }
        foreach (var (scale, name) in new[] { (100_000L, "Lakh"), (1_000L, "Thousand") })
        {
            if (amount >= scale)
            {
                parts.Add(BelowThousand((int)(amount / scale)) + " " + name);
                amount %= scale;
            }
        }
        if (amount > 0) parts.Add(BelowThousand((int)amount));
        return string.Join(" ", parts);
    }

    private static string BelowThousand(int number)
    {
        var parts = new List<string>();
        if (number >= 100)
        {
            parts.Add(Units[number / 100] + " Hundred");
            number %= 100;
        }
        if (number >= 20)
        {
            parts.Add(Tens[number / 10]);
            number %= 10;
        }
        if (number > 0) parts.Add(Units[number]);
        return string.Join(" ", parts);
    }
}
