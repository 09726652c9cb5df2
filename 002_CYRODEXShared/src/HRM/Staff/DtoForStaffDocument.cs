/*
 * Links one document url and description to a staff member, with audit stamps, the save date as
 * text, and a flag for whether it appears on the staff profile.
 */
namespace CYRODEX.Shared.HRM.Staff;

public class DtoForStaffDocument
{
    public int StaffId { get; set; }
    public string SaveDate { get; set; }
    public int Id { get; set; }
    public int CreatedBy { get; set; }
    public DateTime CreatedDateTime { get; set; }
    public int LastUpdatedBy { get; set; }
    public DateTime LastUpdatedDateTime { get; set; }
    public string DocUrl { get; set; }
    public string Description { get; set; }
    public bool ShowStaffProfile { get; set; }
}
