namespace CYRODEX.Shared.Scoms;

public class TransactionTemplate
{
    public string TemplateMaster { get; set; }
    public string ReceiptTemplate { get; set; }
}
