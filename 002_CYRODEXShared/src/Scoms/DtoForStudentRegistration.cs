/*
 * Request for registering a student: personal info, class details, parent, optional bus stop and
 * onboarding id, and the application and menu context it came from.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForStudentRegistration
{
    public DtoForStudentInfoes StudentInfoes { get; set; }
    public CYRODEX.Shared.Scoms.DtoForStudentDetail StudentDetails { get; set; }
    public DtoForParent StudentParent { get; set; }
    /// <summary>
    /// Nullable, so null means no bus stop was given.
    /// </summary>
    public int? BusStopId { get; set; }
    public System.Guid SubMenuId { get; set; }
    public string ApplicationUrl { get; set; }
    public string MenuUrl { get; set; }
    public int ApplicationId { get; set; }
    public int? OnBoardingId { get; set; }
}
