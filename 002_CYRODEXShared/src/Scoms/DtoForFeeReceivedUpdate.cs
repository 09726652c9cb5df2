namespace CYRODEX.Shared.Scoms;

public class DtoForFeeReceivedUpdate
{
}
