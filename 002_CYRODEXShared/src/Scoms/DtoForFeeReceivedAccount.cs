/*
 * Account entry holding a name, two ids and a decimal balance.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForFeeReceivedAccount
{
    public string Name { get; set; }
    public int Id { get; set; }
    public int AccountId { get; set; }
    public decimal Balance { get; set; }
}
