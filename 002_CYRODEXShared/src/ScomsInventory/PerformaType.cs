/*
 * Filter for Performa records: All at 0, the default, then Billed and NotBilled.
 */
namespace CYRODEX.Shared.ScomsInventory;
public enum PerformaType
{
    All,
    Billed,
    NotBilled
}
