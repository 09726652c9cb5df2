/*
 * Static string helpers: truncating text with a capitalised first letter and a trailing ellipsis,
 * cryptographic random strings and numbers, converting compact yyyyMMdd dates, and classifying a
 * raw input string into an InputType.
 */
using CYRODEX.Shared.Enum;
using System.Globalization;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace CYRODEX.Shared.StringHelper;

public static class StringHelper
{
    public static string LimitedText(this string input)
    {
        var start = 1;
        var end = 400;
        if (input.Length <= end)
        {
            return input;
        }
        // For inputs longer than 400 characters, the result is the first character uppercased,
        // followed by characters 1 through 400, then " . . . ".
        return input.First().ToString().ToUpper() + input.Substring(start, end) + " . . . ";
    }
    public static string CustomTextLingth(this string input, int length)
    {
        if (input.Length <= length)
        {
            return input;
        }
        var start = 1;
        // Substring starts at 1 because the first character was already added in uppercase, so the
        // kept text is length+1 characters before the ellipsis.
        return input.First().ToString().ToUpper() + input.Substring(start, length) + " . . . ";
    }

    public static string RandomString(int length)
    {
        const string charas = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        // Each character is drawn independently from the 36 uppercase letters and digits using the
        // cryptographic generator.
        return new string(Enumerable.Repeat(charas, length).Select(s => s[RandomNumberGenerator.GetInt32(s.Length)]).ToArray());
    }

    public static int RandomNumber(int min, int max)
    {
        if (min == max)
            return min;
        // The upper bound is exclusive, so (3, 5) yields 3 or 4.
        return RandomNumberGenerator.GetInt32(min, max);
    }
    public static string GetStringToDate(string date)
    {

        if (date == null)
            throw new ArgumentNullException("Invalid date!");

        if (date.Length < 8 || date.Length > 10)
            throw new ArgumentException("Invalid Date format");
        // Values with a separator are returned unchanged, without being validated.
        if (date.Contains('/') || date.Contains('-'))
        {
            return date;
        }
        string format = "yyyyMMdd";
        // For example, "20240115" becomes "2024/01/15".
        return DateTime.ParseExact(date, format, CultureInfo.InvariantCulture).ToString("yyyy/MM/dd");
    }

    public static InputType GetInputType(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return InputType.String;

        // Phone is tested before Int, so "1234567890" classifies as Phone while a nine-digit
        // string falls through to Int.
        if (new Regex(@"^\+?\d{10,15}$").IsMatch(value))
            return InputType.Phone;

        if (new Regex(@"^[\w\.-]+@[\w\.-]+\.\w+$").IsMatch(value))
            return InputType.Email;

        if (Guid.TryParse(value, out _))
            return InputType.Guid;

        if (int.TryParse(value, out _))
            return InputType.Int;

        // Non-integer numbers such as "12.5" reach this check and are classified as Price.
        if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out _))
            return InputType.Price;

        if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
            return InputType.DateTime;

        if (bool.TryParse(value, out _))
            return InputType.Bool;

        return InputType.String;
    }
}
