/*
 * Carries only a ConcessionId, which is zero when not set.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForStudentAdmissionSetup
{
    public int ConcessionId { get; set; }
}
