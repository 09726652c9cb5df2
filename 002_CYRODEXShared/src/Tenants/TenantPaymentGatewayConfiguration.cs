namespace CYRODEX.Shared.Tenants;

public class TenantPaymentGatewayConfiguration
{
}
