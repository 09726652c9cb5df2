/*
 * Declares one async call that fetches the academic overview for an office, year, exam type and
 * class.
 */
using CYRODEX.Shared.Examination;

namespace CYRODEX.Client.Interface.Examination;

public interface IOverviewClient
{
    Task<AcademicOverView> GetOverviewAsync(short officeId , short yearId , short examTypeId , short classId);
}
