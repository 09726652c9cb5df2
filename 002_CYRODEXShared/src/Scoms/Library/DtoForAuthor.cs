/*
 * An author id and name with a Heading string.
 */
namespace CYRODEX.Shared.Scoms.Library;

public class DtoForAuthor
{
    public int AuthorId { get; set; }
    public string Heading { get; set; }
    public string AuthorName { get; set; }
}
