/*
 * A class without members, so instances carry no data.
 */
namespace CYRODEX.Shared.Dtos.AppProduct;

public class DtoForTenantProductConfig
{
}
