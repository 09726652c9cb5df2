/*
 * Stock movement kinds 1 to 12, each one except Damaged labelled by a Description.
 */
using System.ComponentModel;

namespace CYRODEX.Shared.Enum
{
    public enum InventoryType
    {
        [Description("Purchase")] Purchase = 1,
        [Description("Purchase Return")] PurchaseReturn = 2,
        [Description("Sales")] Sales = 3,
        [Description("Sales Return")] SalesReturn = 4,
        [Description("Opening Stock")] OpeningStock = 5,
        [Description("Stock Adjustment")] StockAdjustment = 6,
        /// <summary>
        /// StockTransfer, its Return and its Receive are three separate values, 7 to 9, not one
        /// value with a direction.
        /// </summary>
        [Description("Stock Transfer")] StockTransfer = 7,
        [Description("Stock Transfer Return")] StockTransferReturn = 8,
        [Description("Stock Transfer Receive")] StockTransferReceive = 9,
        Damaged = 10,
        /// <summary>
        /// Conversion input and output are separate entries, 11 and 12.
        /// </summary>
        [Description("Product Conversion Input")] ProductConversionInput = 11,
        [Description("Product Conversion Output")] ProductConversionOutput = 12
    }
}
