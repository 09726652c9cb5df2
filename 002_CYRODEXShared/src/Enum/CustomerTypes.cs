/*
 * Customer kinds 1 to 4; Supplier (1) and Suppliers (4) are distinct values.
 */
namespace CYRODEX.Shared.Enum
{
    public enum CustomerTypes
    {
        Supplier = 1,
        Consumer = 2,
        Customer = 3,
        Suppliers = 4
    }
}
