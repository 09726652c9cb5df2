namespace CYRODEX.Shared.Validation;

public static class MobileNoValidation
{
    // A number left blank is not wrong: the forms check the numbers they require on their own.
    public static bool IsValidMobileNumber(string? text) => string.IsNullOrEmpty(text) || StringValidation.IsValidMobileNumber(text);
}
