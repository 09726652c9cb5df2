/*
 * Carries an account name, an AValue amount, an IsPc flag and Applicable text.
 */
namespace CYRODEX.Shared.HRM;

public class DtoForStaffFA
{
    public bool IsPc { get; set; }
    public string Applicable { get; set; }
    public string AccountName { get; set; }
    public decimal AValue { get; set; }
}
