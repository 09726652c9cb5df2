/*
 * Holds what an email to a new admission needs: admission id, address, full name, feedback code,
 * short code and organization name.
 */
namespace CYRODEX.Shared.Dtos.Students.NewAdmission;

public class DtoForSendEmailToNewStudent
{
    public Guid NewAdmissionId { get; set; }
    public string Email { get; set; } = string.Empty;

    public int Feedback {  get; set; }

    public string FullName { get; set; } = string.Empty;   
    public string ShortCode { get; set; }= string.Empty;
    public string OrgnName { get; set; } = string.Empty;    
}
