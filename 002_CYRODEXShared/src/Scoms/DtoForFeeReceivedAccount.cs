namespace CYRODEX.Shared.Scoms;

public class DtoForFeeReceivedAccount
{
}
