namespace CYRODEX.Shared.Dtos.Response;

/// <summary>
/// Ids that a write call sends back beside its result, such as the voucher it posted.
/// </summary>
public class ResponseValues
{
    public int VoucherId { get; set; }
}
