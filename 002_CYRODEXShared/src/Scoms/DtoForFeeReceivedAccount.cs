namespace CYRODEX.Shared.Scoms;

public class DtoForFeeReceivedAccount
{
    public string Name { get; set; }
}
