/*
 * Nationality entry made of an id, a name and an active flag.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForNationality
{
    public int NationalityID { get; set; }
    public string NationalityName { get; set; }
    public bool IsActive { get; set; }
}
