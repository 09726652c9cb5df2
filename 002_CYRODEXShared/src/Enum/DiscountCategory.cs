/*
 * Discount categories numbered 1 to 7, General first and Others last.
 */
namespace CYRODEX.Shared.Enum;

public enum DiscountCategory
{
    General = 1,
    AllariaMemberGreen = 2,
    AllariaMemberRed = 3,
    AllariaStaff = 4,
    HealthCamp = 5,
    Free = 6,
    Others = 7,
}
