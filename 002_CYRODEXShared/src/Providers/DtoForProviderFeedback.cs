/*
 * Records one user's rating and feedback text on a provider, with the tenant, a type and the time;
 * all the ids are strings.
 */
namespace CYRODEX.Shared.Providers;

public class DtoForProviderFeedback
{
    public string ProviderId { get; set; }
    public string Type { get; set; }
    public string UserId { get; set; }
    public string TenantId { get; set; }
    public DateTime CreatedDateTime { get; set; }
    public int Rating { get; set; }
    public string Feedback { get; set; }
}
