/*
 * Declares asynchronous student entrance operations: creating, updating and reading forms, listing
 * forms by year with an optional filter, a yearly overview, institution records, and setting an
 * approval status.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms.StudentEntrance;

namespace CYRODEX.Client.Interface.OnBoarding
{
    public interface IStudentOnBoardingClient
    {
        Task<Response> CreateEntranceFormAsync(DtoForStudentEntranceForm entranceForm);
        Task<Response> UpdateEntranceFormAsync(DtoForStudentEntranceForm entranceForm);
        Task<DtoForStudentEntranceForm> GetEntranceFormAsync(int studentId);
        /// <summary>
        /// Finds a form from four strings: form number, mobile number, first name and last name.
        /// </summary>
        Task<DtoForStudentEntranceForm> GetEntranceFormAsync(string formNo, string mobileNo, string firstName, string lastName);
        /// <summary>
        /// When filterBy is omitted, it defaults to EntranceFormFilterBy.None.
        /// </summary>
        Task<List<DtoForStudentEntranceForm>> GetEntranceFormsAsync(short yearId, EntranceFormFilterBy filterBy = EntranceFormFilterBy.None);
        Task<DtoForEntranceOverview> GetEntranceOverviewAsync(short yearId);

        Task<Response> CreateInstitutionAsync(DtoForInstitution institution);
        Task<Response> UpdateInstitutionAsync(DtoForInstitution institution);
        Task<DtoForInstitution> GetInstitutionAsync(int institutionId);
        Task<List<DtoForInstitution>> GetInstitutionsAsync();

        /// <summary>
        /// Takes the record id and the status as plain ints.
        /// </summary>
        Task<Response> UpdateIsApprovedAsync(int id, int status);
    }
}
