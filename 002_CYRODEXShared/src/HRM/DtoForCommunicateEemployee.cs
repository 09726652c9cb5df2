namespace CYRODEX.Shared.HRM;

public class DtoForCommunicateEemployee
{
}
