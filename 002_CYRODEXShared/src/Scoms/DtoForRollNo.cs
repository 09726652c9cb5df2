namespace CYRODEX.Shared.Scoms;

/// <summary>
/// Next roll number (TwoFirstInt) and next exam roll number (TwoSecondInt) of a class for a year.
/// </summary>
public class DtoForRollNo
{
    public int TwoFirstInt { get; set; }
    public int TwoSecondInt { get; set; }
}
