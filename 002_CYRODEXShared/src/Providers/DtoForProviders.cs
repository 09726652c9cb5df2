/*
 * Describes a provider by name, contact, address and tax details, and holds the list of feedback
 * entries given on it, which is null until assigned.
 */
namespace CYRODEX.Shared.Providers;

public class DtoForProviders
{
    public string Name { get; set; }
    public string Address { get; set; }
    public string PhoneNo { get; set; }
    public string Email { get; set; }
    public string PanNo { get; set; }
    public string ContactNo { get; set; }
    public string Fax { get; set; }
    public string ContactPerson { get; set; }
    public List<DtoForProviderFeedback> FeedBacks { get; set; }
}
