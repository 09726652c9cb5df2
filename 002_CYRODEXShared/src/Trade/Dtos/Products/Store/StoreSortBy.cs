/*
 * Keys for sorting stores, Name at 0 through ContactPerson at 7.
 */
namespace CYRODEX.Shared.Trade.Dtos.Products.Store;

public enum StoreSortBy
{
    Name,
    PhoneNo,
    Address,
    StoreStatus,
    Email,
    PanNo,
    ZipCode,
    ContactPerson
}
