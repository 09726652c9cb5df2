/*
 * A book category id and its name.
 */
namespace CYRODEX.Shared.Scoms.Library;

public class DtoForBookCategory
{
    public int CategoryId { get; set; }
    public string BookCategory { get; set; }
}
