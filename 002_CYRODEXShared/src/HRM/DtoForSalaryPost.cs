/*
 * Carries what is needed to post a salary record: SmId, the save date as text, a user id and a
 * message.
 */
namespace CYRODEX.Shared.HRM;

public class DtoForSalaryPost
{
    public int SmId { get; set; }
    public string SaveDate { get; set; }
    public int UserId { get; set; }
    public string Msg { get; set; }
}
