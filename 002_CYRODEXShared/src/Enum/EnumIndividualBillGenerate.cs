using System.ComponentModel;

namespace CYRODEX.Shared.Enum;

/// <summary>
/// Explicit values from 1; a default zero matches no member. Description is the message shown.
/// </summary>
public enum EnumIndividualBillGenerate
{
    [Description("Invoice already generated")]
    InvoiceAllReadyGenrated = 1,
    [Description("Invoice generated successfully")]
    InvoiceGenerateSuccessFully = 2
}
