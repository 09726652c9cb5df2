namespace CYRODEX.Shared.Validation;

public static class MobileNoValidation
{
    public static bool IsValidMobileNumber(string? text) => StringValidation.IsValidMobileNumber(text);
}
