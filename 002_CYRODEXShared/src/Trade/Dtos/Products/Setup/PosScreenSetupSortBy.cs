/*
 * Keys for sorting Pos screen setups: Staff 0, NoOfColumnOnContainer 1, UpdatedOn 2.
 */
namespace CYRODEX.Shared.Trade.Dtos.Products.Setup;

public enum PosScreenSetupSortBy
{
    Staff,
    NoOfColumnOnContainer,
    UpdatedOn
}
