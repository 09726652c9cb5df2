namespace CYRODEX.Shared.Scoms;

public class DtoForDsBrHistory
{
}
