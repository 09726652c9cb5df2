/*
 * Trade transaction kinds numbered implicitly from Purchase at 1 to Deposit at 11, where every
 * member except Damaged and Deposit carries a Description label with a spaced display name.
 */
using System.ComponentModel;
namespace CYRODEX.Shared.Trade.Dtos.Products.Reports;

public enum TradeTransactionType
{
    [Description("Purchase")]
    Purchase = 1,
    [Description("Purchase Return")]
    PurchaseReturn,
    [Description("Sales")]
    Sales,
    [Description("Sales Return")]
    SalesReturn,
    [Description("Opening Stock")]
    OpeningStock,
    [Description("Stock Adjustment")]
    StockAdjustment,
    [Description("Stock Transfer")]
    StockTransfer,
    [Description("Stock Transfer Return")]
    StockTransferReturn,
    [Description("Stock Transfer Receive")]
    StockTransferReceive,
    Damaged,
    Deposit,
}
