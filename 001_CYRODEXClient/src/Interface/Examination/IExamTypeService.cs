/*
 * Declares async calls to save one exam type, fetch one by id, and list exam types in full, by
 * level or for a student in a year.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.Examination;

public interface IExamTypeService
{
    Task<Response> SubmitExamTypeAsync(DtoForExamType examType);
    Task<DtoForExamType> GetExamTypeAsync(short id);
    Task<List<DtoForExamType>> GetAllExamTypesAsync();
    /// <summary>
    /// The list overloads differ only by parameter types: one short picks this overload, and an int
    /// followed by a short picks the student one.
    /// </summary>
    Task<List<DtoForExamType>> GetAllExamTypesAsync(short levelId);
    Task<List<DtoForExamType>> GetAllExamTypesAsync(int studentId, short yearId);
}
