/*
 * Product group kinds numbered 1 to 8, from Stockable to RawMaterial; zero unnamed.
 */
namespace CYRODEX.Shared.Enum
{
    public enum ProductGroups
    {
        Stockable = 1,
        NonStockable = 2,
        Service = 3,
        Consumable = 4,
        Bundle = 5,
        Manufactured = 6,
        Customizable = 7,
        RawMaterial = 8
    }
}
