/*
 * Declares async calls that read and submit exam routines as lists of ExamRoutineDto, and fetch
 * admit-card data for a class and section.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Examination;
using CYRODEX.Shared.Scoms;
using System.Net.Http;

namespace CYRODEX.Client.Interface.Examination;

public interface IExamRoutineService
{
    /// <summary>
    /// groupId falls back to 0 only when the call goes through this interface type, because C#
    /// takes optional values from the receiver's declared type.
    /// </summary>
    Task<List<ExamRoutineDto>> ExamRoutineListAsync(short officeId, short yearId, short examTypeId, short classId, short groupId = 0);
    Task<Response> SubmitRuotineAsync(List<ExamRoutineDto> routine);
    /// <summary>
    /// Unlike the routine list, admit cards also need a sectionId.
    /// </summary>
    Task<List<DtoForAdmitCard>> AdmitCardsAsync(short officeId, short yearId, short examTypeId, short classId, short sectionId, short groupId = 0);
}
