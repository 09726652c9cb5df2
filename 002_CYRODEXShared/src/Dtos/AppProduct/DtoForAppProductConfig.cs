/*
 * Declares an empty class, so its instances carry no fields.
 */
namespace CYRODEX.Shared.Dtos.AppProduct;

public class DtoForAppProductConfig
{
}
