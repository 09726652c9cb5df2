/*
 * Associates a student id and a record Id with a photo file name.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForPhotoUpdate
{
    public int StudentId { get; set; }
    public string PhotoFileName { get; set; }
    public int Id { get; set; }
}
