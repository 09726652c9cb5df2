namespace CYRODEX.Shared.HRM;

public class DtoForCommunicateEemployee
{
    public string DistinctBy { get; set; }
}
