/*
 * Hobby entry made of an id, its text and an active flag.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForHobbies
{
    public int HobbyId { get; set; }
    public string Hobbies { get; set; }
    public bool IsActive { get; set; }
}
