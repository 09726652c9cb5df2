/*
 * Exposes an email check that only forwards the text to StringValidation.IsEmailAddress.
 */
namespace CYRODEX.Shared.Validation;

public static class EmailValidation
{
    public static bool IsEmailAddress(string? text) => StringValidation.IsEmailAddress(text);
}
