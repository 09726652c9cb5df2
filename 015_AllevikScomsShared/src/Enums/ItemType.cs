/*
 * Item kinds numbered from Assets (1) to RawMaterial (4); 0 names none.
 */
namespace Allevik.Scoms.Shared.Enums
{
    public enum ItemType
    {
        Assets = 1,
        Inventory,
        Service,
        RawMaterial
    }
}
