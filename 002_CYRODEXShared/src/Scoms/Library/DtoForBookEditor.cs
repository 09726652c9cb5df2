/*
 * An editor's id, name, address, phone number and email.
 */
namespace CYRODEX.Shared.Scoms.Library;

public class DtoForBookEditor
{
    public int EditorId { get; set; }
    public string EditorName { get; set; }
    public string Address { get; set; }
    public string PhoneNo { get; set; }
    public string Email { get; set; }
}
