namespace CYRODEX.Shared.Scoms;

public class DtoForFiscalYear
{
}
