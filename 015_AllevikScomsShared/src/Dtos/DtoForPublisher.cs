using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.Scoms.Library;

/// <summary>
/// Class DtoForPublisher.
/// </summary>
/// <seealso cref="CYRODEX.Shared.Tenant.ClientTenant" />
public class DtoForPublisher : ClientTenant
{
    /// <summary>
    /// Gets or sets the publisher identifier.
    /// </summary>
    /// <value>The publisher identifier.</value>
    public int PublisherId { get; set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>The name.</value>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the address.
    /// </summary>
    /// <value>The address.</value>
    public string Address { get; set; }

    /// <summary>
    /// Gets or sets the phone.
    /// </summary>
    /// <value>The phone.</value>
    public string Phone { get; set; }

    /// <summary>
    /// Gets or sets the email.
    /// </summary>
    /// <value>The email.</value>
    public string Email { get; set; }

    /// <summary>
    /// Gets or sets the remarks.
    /// </summary>
    /// <value>The remarks.</value>
    public string Remarks { get; set; }
}
