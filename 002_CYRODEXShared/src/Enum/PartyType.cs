/*
 * Party kinds: Debtor as 1, Creditor as 2; zero unnamed.
 */
namespace CYRODEX.Shared.Enum
{
    public enum PartyType
    {
        Debtor = 1,
        Creditor = 2
    }
}
