/*
 * Per-tenant QR payment settings: base string, store name, address and payment string for the QR,
 * and an active flag.
 */
namespace CYRODEX.Shared.Tenants;

public class TenantPaymentGatewayConfiguration
{
    public string BaseQrString { get; set; }
    public string StoreNameForQr { get; set; }
    public string AddressForQr { get; set; }
    public string PaymentStringForQr { get; set; }
    public bool IsActive { get; set; }
}
