/*
 * Bank account details as four strings: the bank name, account name, account number and branch
 * name.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class BankInfo
{
    public string BankName { get; set; }
    public string AccountName { get; set; }
    public string AccountNo { get; set; }
    public string BranchName { get; set; }
}
