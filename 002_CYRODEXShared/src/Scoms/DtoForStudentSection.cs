/*
 * Describes one section of a class and shift, with its name and flags; IsActive defaults to true,
 * so a new section counts as active unless set otherwise.
 */
using CYRODEX.Shared.Tenant;
using System.ComponentModel.DataAnnotations;
namespace CYRODEX.Shared.Scoms;
public class DtoForStudentSection: ClientTenant
{
    public short SectionID { get; set; }
    public short ClassID { get; set; }
    public short ShiftID { get; set; }
    public string? SectionName { get; set; }
    public bool IsUp { get; set; }
    public bool IsClassTeacher { get; set; }
    public bool IsActive { get; set; } = true;
}
