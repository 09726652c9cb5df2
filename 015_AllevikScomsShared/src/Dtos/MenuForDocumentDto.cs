/*
 * Extends BaseDocumentDto with a menu's actions. Actions has no initializer, so it is null until
 * it is set.
 */
namespace Allevik.Scoms.Shared.Dtos;

public class MenuForDocumentDto:BaseDocumentDto
{
    public List<ActionForDocumentDto> Actions { get; set; }
}
