using System.ComponentModel;

namespace CYRODEX.Shared.ScomsInventory;
/// <summary>
/// Short member names are paired with readable Description labels for display; P is 0, so an unset
/// value reads as Purchase.
/// </summary>
public enum RefType
{
    /// <summary>
    /// Purchase
    /// </summary>
    [Description("Purchase")]
    P,
    /// <summary>
    /// Purchase Return
    /// </summary>
    [Description("Purchase Return")]
    Pr,
    /// <summary>
    /// Sales
    /// </summary>
    [Description("Sales")]
    S,
    /// <summary>
    /// Sales Return
    /// </summary>
    [Description("Sales Return")]
    Sr,
    /// <summary>
    /// Performa
    /// </summary>
    [Description("Performa")]
    Pf,
    EXP,
    REV,
    Return,
    Returned,
    SAL,
    SRT
}
