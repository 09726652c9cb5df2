/*
 * A plain data shape pairing a name with two integer ids.
 */
namespace CYRODEX.Shared.Accounting;

public class AccountTreeDto
{
    public string Name { get; set; }
    public int Id { get; set; }
    public int AccountId { get; set; }
}
