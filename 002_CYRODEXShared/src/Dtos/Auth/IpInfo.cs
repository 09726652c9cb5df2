/*
 * Location details for an IP address: country, city and time zone, all as strings.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class IpInfo
{
    public string Country { get; set; }
    public string City { get; set; }
    public string Timezone { get; set; }
}
