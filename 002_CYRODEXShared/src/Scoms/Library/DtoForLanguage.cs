/*
 * A language id and its name, which is held in the Language string.
 */
namespace CYRODEX.Shared.Scoms.Library;

public class DtoForLanguage
{
    public int LanguageId { get; set; }
    public string Language { get; set; }
}
