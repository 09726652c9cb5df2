/*
 * Item kinds 1 to 9; only InternalIssues carries a Description label, and zero is unnamed.
 */
using System.ComponentModel;

namespace CYRODEX.Shared.Enum
{
    public enum ItemsType
    {
        Assets = 1,
        Inventory = 2,
        Service = 3,
        [Description("Internal Issues")]
        InternalIssues = 4,
        Subscription = 5,
        Labour = 6,
        NonStock = 7,
        NonInventory = 8,
        Stock = 9
    }
}
