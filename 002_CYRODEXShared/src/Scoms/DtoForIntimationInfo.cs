namespace CYRODEX.Shared.Scoms;

public class DtoForIntimationInfo
{
    public string StudentInfos { get; set; }
    public string TransactionTemplate { get; set; }
}
