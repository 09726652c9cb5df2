/*
 * Declares async calls to submit symbol numbers as a list and read them by year, office, exam
 * type, class and optional section.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.Examination;

public interface ISymbolNoClient
{
    Task<Response> SubmitSymbolNoAsync(List<DtoForSymbolNo> symbolNos);
    Task<List<DtoForSymbolNo>> GetSymbolNoAsync(short yearId, short officeId, short examTypeId,  short classId, short sectionId = 0);
}
