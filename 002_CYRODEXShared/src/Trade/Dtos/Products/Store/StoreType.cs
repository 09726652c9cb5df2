/*
 * Store categories, each carrying a DataAnnotations Display attribute with a user-facing name and
 * a one-line description, read through DisplayAttribute rather than the DescriptionAttribute used
 * by other enums here. Values start at Restaurant 1 and run implicitly to PetStore 21.
 */
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Trade.Dtos.Products.Store;

/// <summary>
/// No member is 0, so a default or unset StoreType field holds a value that matches no name, and
/// Enum.IsDefined returns false for it.
/// </summary>
public enum StoreType
{
    /// <summary>
    /// Restaurant is pinned at 1, and each later member takes the previous value plus one, so
    /// inserting a member mid-list shifts the numbers of every member after it.
    /// </summary>
    [Display(Name = "Restaurant", Description = "A food service establishment that prepares and serves meals.")]
    Restaurant=1,

    [Display(Name = "Fancy Store", Description = "A boutique or specialty shop offering high-end or decorative items.")]
    FancyStore,

    /// <summary>
    /// Display names differ from member names, as when AutomobileParts shows as Automobile Parts
    /// Store, so a lookup by display text must read the attribute.
    /// </summary>
    [Display(Name = "Automobile Parts Store", Description = "A shop that sells car, bike, and other vehicle parts.")]
    AutomobileParts,

    [Display(Name = "Electronics Store", Description = "A store specializing in electronic gadgets and appliances.")]
    ElectronicsStore,

    [Display(Name = "Mobile & Laptop Store", Description = "Retail shop dealing with smartphones, tablets, laptops, and accessories.")]
    MobileLaptopStore,

    [Display(Name = "Grocery Store", Description = "Sells food, beverages, and daily household items.")]
    GroceryStore,

    [Display(Name = "Hardware Store", Description = "A shop selling tools, construction supplies, and hardware products.")]
    HardwareStore,

    [Display(Name = "Pharmacy", Description = "A store that provides medicines, health, and wellness products.")]
    Pharmacy,

    [Display(Name = "Clothing Store", Description = "Sells apparel such as shirts, pants, and dresses.")]
    ClothingStore,

    [Display(Name = "Footwear Store", Description = "Specializes in shoes, sandals, and other footwear.")]
    FootwearStore,

    /// <summary>
    /// BookStore displays as Bookstore, which differs in case from the member name.
    /// </summary>
    [Display(Name = "Bookstore", Description = "Sells books, magazines, and other reading materials.")]
    BookStore,

    [Display(Name = "Furniture Store", Description = "Sells home and office furniture items.")]
    FurnitureStore,

    [Display(Name = "Cosmetic Store", Description = "Offers beauty products such as makeup, skincare, and fragrances.")]
    CosmeticStore,

    [Display(Name = "Jewelry Store", Description = "Sells ornaments and accessories made of gold, silver, and precious stones.")]
    JewelryStore,

    [Display(Name = "Departmental Store", Description = "A large store offering a variety of products under one roof.")]
    DepartmentalStore,

    [Display(Name = "Toy Store", Description = "Specializes in toys and games for children.")]
    ToyStore,

    [Display(Name = "Stationery Store", Description = "Sells paper products, writing tools, and office supplies.")]
    StationeryStore,

    [Display(Name = "Optical Store", Description = "Sells eyewear like glasses, contact lenses, and related accessories.")]
    OpticalStore,

    [Display(Name = "Sports Store", Description = "Offers sportswear, equipment, and fitness accessories.")]
    SportsStore,

    [Display(Name = "Gift Shop", Description = "Sells decorative items and gifts for special occasions.")]
    GiftShop,

    /// <summary>
    /// PetStore, the last member, is 21, and a type appended after it would take 22 without
    /// changing any existing number.
    /// </summary>
    [Display(Name = "Pet Store", Description = "Sells pet food, supplies, and sometimes live animals.")]
    PetStore
}
