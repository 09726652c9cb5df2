using System.Net.Mail;

namespace CYRODEX.Shared.Validation;

public static class StringValidation
{
    /// <summary>
    /// True when the text holds letters and spaces only; empty text passes.
    /// </summary>
    public static bool IsAlphabets(this string? text) => string.IsNullOrEmpty(text) || text.All(c => char.IsLetter(c) || char.IsWhiteSpace(c));

    /// <summary>
    /// True when the whole text is one mail address.
    /// </summary>
    public static bool IsEmailAddress(this string? text) =>
        !string.IsNullOrWhiteSpace(text) && MailAddress.TryCreate(text.Trim(), out MailAddress? address) && address.Address == text.Trim();

    /// <summary>
    /// True for a ten digit mobile number starting with 9.
    /// </summary>
    public static bool IsValidMobileNumber(this string? text) =>
        text is { Length: 10 } && text[0] == '9' && text.All(char.IsDigit);
}
