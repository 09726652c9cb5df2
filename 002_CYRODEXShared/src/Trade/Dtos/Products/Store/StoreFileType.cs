/*
 * Kinds of store file, Logo at 0 through OwnerCitizenshipCertificate at 3.
 */
namespace CYRODEX.Shared.Trade.Dtos.Products.Store;

public enum StoreFileType
{
    Logo,
    VatPanCertificate,
    RegistrationCertificate,
    OwnerCitizenshipCertificate
}
