/*
 * Keys for sorting ratings, UpdatedOn at 0 through AverageRating at 5.
 */
namespace CYRODEX.Shared.Trade.Dtos.Products.Insights;
public enum RatingSortBy
{
    UpdatedOn,
    ServiceProviderName,
    ProductName,
    BuyerName,
    Rating,
    AverageRating
}
