/*
 * A class with no members; its instances hold no data.
 */
namespace CYRODEX.Shared.Dtos.Organization;

public class DtoForUpdatePaymentSetting
{
}
