using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.Students
{
    /// <summary>
    /// Client contract for parents: profiles, dashboard, merge, add, delete, and the link to
    /// students. ParentProfileAsync and ParentWithStudentsProfileAsync each come in two overloads,
    /// one taking a mobile number string and one taking an int parent id. Passing a numeric string
    /// therefore picks the mobile lookup, not the id lookup. GetParentShortProfileAsync also has
    /// two forms: an int argument is a student id, not a parent id, and it returns one profile,
    /// while the DtoForGetParentsProfile form returns a list. ExecuteParentProfileUpdateAsync
    /// returns a plain Task with no Response, so callers get no result object to inspect.
    /// GetParentsWithStudentsAsync defaults officeId, classId and sectionId to 0, so only yearId is
    /// required. The status filter of ParentDashboardAsync is a free string.
    /// </summary>
    public interface IParentClient
    {
        /// <summary>
        /// Parent profile
        /// </summary>
        /// <remarks>
        /// Route for client side : api/parent/[controller]/[action]
        /// </remarks>
        /// <param name="mobileNo"></param>
        /// <returns></returns>
        Task<DtoForParent> ParentProfileAsync(string mobileNo);

        /// <summary>
        /// Parent profile
        /// </summary>
        /// <remarks>
        /// Route for client side : api/parent/[controller]/[action]
        /// </remarks>
        /// <param name="parentId"></param>
        /// <returns></returns>
        Task<DtoForParent> ParentProfileAsync(int parentId);

        /// <summary>
        /// Parent dashboard
        /// </summary>
        /// <remarks>
        /// Route for client side : api/parent/[controller]/[action]
        /// </remarks>
        /// <param name="status"></param>
        /// <param name="yearId"></param>
        /// <param name="officeId"></param>
        /// <returns></returns>
        Task<List<DtoForParentDashboard>> ParentDashboardAsync(string status, short yearId, short officeId);

        /// <summary>
        /// Parent with students profile
        /// </summary>
        /// <remarks>
        /// Route for client side : api/parent/[controller]/[action]
        /// </remarks>
        /// <param name="mobileNo"></param>
        /// <returns></returns>
        Task<DtoForParentProfile> ParentWithStudentsProfileAsync(string mobileNo);

        /// <summary>
        /// Parent with students profile
        /// </summary>
        /// <remarks>
        /// Route for client side : api/parent/[controller]/[action]
        /// </remarks>
        /// <param name="parentId"></param>
        /// <returns></returns>
        Task<DtoForParentProfile> ParentWithStudentsProfileAsync(int parentId);

        /// <summary>
        /// Update parent profile
        /// </summary>
        /// <remarks>
        /// Route for client side : api/parent/[controller]/[action]
        /// </remarks>
        /// <param name="parent"></param>
        /// <returns></returns>
        Task<Response> UpdateParentProfileAsync(DtoForParent parent);

        /// <summary>
        /// Get parent short profile by student Id
        /// </summary>
        /// <remarks>
        /// Route for client side : api/parent/[controller]/[action]
        /// </remarks>
        /// <param name="studentId"></param>
        /// <returns></returns>
        Task<DtoForParentShortProfile> GetParentShortProfileAsync(int studentId);

        /// <summary>
        /// Get parents short profile
        /// </summary>
        /// <remarks>
        /// Route for client side : api/parent/[controller]/[action]
        /// </remarks>
        /// <param name="parentsProfile"></param>
        /// <returns></returns>
        Task<List<DtoForParentShortProfile>> GetParentShortProfileAsync(DtoForGetParentsProfile parentsProfile);

        /// <summary>
        /// Execute parent profile updates
        /// </summary>
        /// <remarks>
        /// Route for client side : api/parent/[controller]/[action]
        /// </remarks>
        /// <param name="yearId"></param>
        /// <returns></returns>
        Task ExecuteParentProfileUpdateAsync(short yearId);

        /// <summary>
        /// Parent merge process
        /// </summary>
        /// <remarks>
        /// Route for client side : api/parent/[controller]/[action]
        /// </remarks>
        /// <param name="parentMerge"></param>
        /// <returns></returns>
        Task<Response> ParentMergeAsync(DtoForParentMerge parentMerge);

        /// <summary>
        /// Parents
        /// </summary>
        /// <remarks>
        /// Route for client side : api/parent/[controller]/[action]
        /// </remarks>
        /// <returns></returns>
        Task<IEnumerable<DtoForParentDashboard>> GetParentsAsync();

        /// <summary>
        /// Parents with students
        /// </summary>
        /// <remarks>
        /// Route for client side : api/parent/[controller]/[action]
        /// </remarks>
        /// <param name="yearId"></param>
        /// <param name="officeId"></param>
        /// <param name="classId"></param>
        /// <param name="sectionId"></param>
        /// <returns></returns>
        Task<IEnumerable<DtoForParentWithStudent>> GetParentsWithStudentsAsync(short yearId, short officeId = 0, short classId = 0, short sectionId = 0);

        /// <summary>
        /// Add Parent
        /// </summary>
        /// <remarks>
        /// Route for client side : api/parent/[controller]/[action]
        /// </remarks>
        /// <param name="parent"></param>
        /// <returns></returns>
        Task<Response> AddParentAsync(DtoForParent parent);

        /// <summary>
        /// Delete Parent
        /// </summary>
        /// <remarks>
        /// Route for client side : api/parent/[controller]/[action]
        /// </remarks>
        /// <param name="parentId"></param>
        /// <returns></returns>
        Task<Response> DeleteParentAsync(int parentId);
    }
}
