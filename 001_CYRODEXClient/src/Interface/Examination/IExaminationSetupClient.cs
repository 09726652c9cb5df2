/*
 * Declares async calls to save examination setups and read them one at a time, by id or by class,
 * or as sets for a year and office.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms.Examinations;

namespace CYRODEX.Client.Interface.Examination;

public interface IExaminationSetupClient
{
    Task<Response> SubmitExaminationSetupAsync(DtoForExaminationSetup examinationSetup);
    Task<DtoForExaminationSetup> GetExaminationSetupAsync(int id);
    Task<IEnumerable<DtoForExaminationSetup>> GetExaminationSetupsAsync(short yearId, short officeId);
    /// <summary>
    /// Returns a single setup for a class and exam type in a year, while the list overloads return
    /// IEnumerable results.
    /// </summary>
    Task<DtoForExaminationSetup> GetClassWiseExaminationSetupAsync(short yearId, short classId,short examTypeId);
    
    /// <summary>
    /// All three ids are short and positional, so swapping yearId and officeId still compiles; here
    /// yearId comes first.
    /// </summary>
    Task<IEnumerable<DtoForExaminationSetup>> GetExaminationSetupsAsync(short yearId, short officeId,short examTypeId);
}
