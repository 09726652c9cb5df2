/*
 * Contract for customer and supplier records, for providers looked up by PAN number or phone
 * number, and for saving provider feedback. Saves return the shared Response type.
 */
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Providers;

namespace CYRODEX.Client.Interface.Accounting;

public interface ICustomersClient
{
    Task<List<CustomersDto>> GetCusSupListAsync();
    Task<CustomersDto> GetCusSupByIdAsync(int accountId);
    Task<Response> SubmitCusSupAsync(CustomersDto customer);
    Task<DtoForProviders> GetProviderByPanNoAsync(string panNo);
    Task<DtoForProviders> GetProviderByPhoneNoAsync(string phoneNo);
    Task<Response> SubmitFeedbackAsync(DtoForProviderFeedback providerFeedback);
}
