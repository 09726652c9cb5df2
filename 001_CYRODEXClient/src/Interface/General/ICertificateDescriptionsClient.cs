/*
 * Declares async calls to save certificate descriptions, list them, and fetch one either by int id
 * or by BoardType.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General;

public interface ICertificateDescriptionsClient
{
    Task<Response> SubmitCertificateDescriptionAsync(DtoForCertificateDescriptions certificateDescription);
    Task<List<DtoForCertificateDescriptions>> GetCertificateDescriptionsAsync();
    Task<DtoForCertificateDescriptions> GetCertificateDescriptionAsync(int id);
    /// <summary>
    /// A literal 0 argument binds to the int overload, because an exact int match beats the
    /// implicit conversion of constant 0 to an enum.
    /// </summary>
    Task<DtoForCertificateDescriptions> GetCertificateDescriptionAsync(Shared.Enum.BoardType type);
}
