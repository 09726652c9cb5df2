/*
 * Pairs one template master with the list of its receipt template details.
 */
namespace CYRODEX.Shared.Scoms;

public class TransactionTemplate
{
    public CYRODEX.Shared.General.TemplateMasterDto TemplateMaster { get; set; }
    public List<CYRODEX.Shared.General.TemplateDetailDto> ReceiptTemplate { get; set; }
}
