/*
 * Links a user id to one office, along with the office's name and type.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForUserOffice
{
    public short OfficeId { get; set; }
    public string OfficeName { get; set; }
    public string OfficeType { get; set; }
    public short UserId { get; set; }
}
