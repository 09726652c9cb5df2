using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.StudentTransaction;

namespace CYRODEX.Client.Interface.Students
{
    public interface IStudentInfoesClient
    {
        /// <summary>
        /// Add New Student
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="studentMain"></param>
        /// <returns></returns>
        Task<Response> AddNewStudentAsync(DtoForStudentMain studentMain);

        /// <summary>
        /// Generate Unique Identity
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="studentId"></param>
        /// <returns></returns>
        Task<Response> GenerateUniqueIdentityAsync(int studentId);

        /// <summary>
        /// Student Profile
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="studentId"></param>
        /// <returns></returns>
        Task<DtoForStudentProfile> StudentProfileAsync(int studentId);

        /// <summary>
        /// Bulk Students Import
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="studentImport"></param>
        /// <returns></returns>
        Task<Response> ImportBulkStudentsAsync(DtoForBulkStudentImport studentImport);

        /// <summary>
        /// Update Student/Parent Profile
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="studentMain"></param>
        /// <returns></returns>
        Task<Response> UpdateStudentAsync(DtoForStudentMain studentMain);

        /// <summary>
        /// Update Student Main
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="studentMain"></param>
        /// <returns></returns>
        Task<Response> UpdateStudentMainAsync(DtoForStudentMain studentMain);

        /// <summary>
        /// Update Student Detail
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="studentDetail"></param>
        /// <returns></returns>
        Task<Response> UpdateStudentDetailAsync(DtoForStudentDetail studentDetail);

        /// <summary>
        /// Update Students Details
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="studentDetails"></param>
        /// <returns></returns>
        Task<Response> UpdateStudentsDetailAsync(List<DtoForStudentDetail> studentDetails);

        /// <summary>
        /// Upgrade Student
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="studentUpgrade"></param>
        /// <returns></returns>
        Task<Response> UpgradeStudentAsyncAsync(DtoForStudentUpgrade studentUpgrade);

        /// <summary>
        /// Upgrade Students
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="studentsUpgrade"></param>
        /// <returns></returns>
        Task<Response> UpgradeStudentsAsyncAsync(List<DtoForStudentUpgrade> studentsUpgrade);

        /// <summary>
        /// Update Student Status
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="updateStudentStatus"></param>
        /// <returns></returns>
        Task<Response> UpdateStudentStatusAsync(DtoForUpdateStudentStatus updateStudentStatus);

        /// <summary>
        /// Student Info
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="studentId"></param>
        /// <returns></returns>
        Task<DtoForStudentMain> GetStudentInfoAsync(int studentId);

        /// <summary>
        /// Student Main Info By Student Id
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="studentId"></param>
        /// <returns></returns>
        Task<DtoForStudentMain> GetStudentMainInfoAsync(int studentId);

        /// <summary>
        /// Get  Detail
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="studentId"></param>
        /// <returns></returns>
        Task<List<DtoForStudentDetail>> GetAcademicDetailsAsync(int studentId);

        /// <summary>
        /// Bus Transportation History
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="studentId"></param>
        /// <returns></returns>
        Task<List<DtoForStudentTransportationHistory>> GetTransportationHistoryAsync(int studentId);


        /// <summary>
        /// Dsbr History
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="studentId"></param>
        /// <returns></returns>
        Task<List<DtoForDsBrHistory>> GetDsBrHistoryAsync(int studentId);

        /// <summary>
        /// Get Student Info
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="yearId"></param>
        /// <param name="officeId"></param>
        /// <param name="classId"></param>
        /// <param name="sectionId"></param>
        /// <param name="groupId"></param>
        /// <returns></returns>
        Task<List<DtoForStudentInfoDisplayInDashboard>> GetStudentInfoAsync(short yearId, short officeId, short classId, short groupId, short sectionId);

        /// <summary>
        /// Get Student Info
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="yearId"></param>
        /// <param name="officeId"></param>
        /// <param name="classId"></param>
        /// <param name="sectionId"></param>
        /// <param name="groupId"></param>
        /// <returns></returns>
        Task<List<DtoForStudentInfo>> GetStudentInfoListAsync(short yearId, short officeId, short classId, short groupId, short sectionId = 0);

        /// <summary>
        /// Get Student Info
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="uniqueIdentity"></param>
        /// <returns></returns>
        Task<DtoForStudentMain> GetStudentInfoAsync(string uniqueIdentity);

        /// <summary>
        /// Update Bus Route Stop
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="studentBusRouteStop"></param>
        /// <returns></returns>
        Task<Response> UpdateStudentBusRouteStopAsync(DtoForStudentBusRouteStop studentBusRouteStop);

        /// <summary>
        /// Update ds_br Type
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="updateDsBr"></param>
        /// <returns></returns>
        Task<Response> UpdateScholarTypeAsyc(DtoForUpdateDsBr updateDsBr);

        /// <summary>
        /// Today Birthday List
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="yearId"></param>
        /// <param name="officeId"></param>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <returns></returns>
        Task<List<DtoForStudentInfo>> TodayBirthdayListAsync(short yearId, short officeId, string fromDate,string toDate);

        /// <summary>
        /// student short Info List
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="yearId"></param>
        /// <param name="officeId"></param>
        /// <returns></returns>
        Task<List<DtoForStudentShortInfo>> GetStudentShortInfoAsync(short yearId, short officeId);

        /// <summary>
        /// students short Info List
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="studentIds"></param>
        /// <returns></returns>
        Task<IEnumerable<DtoForStudentShortInfo>> GetStudentsShortInfoAsync(List<int> studentIds);

        /// <summary>
        /// Get Student Past Academic 
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="studentId"></param>
        /// <returns></returns>
        Task<DtoForStudentAcademicInfo> GetAcademicInfoAsync(int studentId);

        /// <summary>
        /// Submit Past Academic Info
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <returns></returns>
        Task<Response> SubmitPastAcademicInfoAsync(DtoForStudentPastAcademicHistory academicHistory);

        /// <summary>
        /// Student Information with transportation
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="yearId"></param>
        /// <param name="officeId"></param>
        /// <param name="classId"></param>
        /// <param name="sectionId"></param>
        /// <returns></returns>
        Task<List<DtoForTransportationStudents>> GetTransportationStudentsAsync(short yearId, short officeId, int classId = 0, int sectionId = 0);

        /// <summary>
        /// Uploaded Documents
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="studentId"></param>
        /// <returns></returns>
        Task<List<DtoForStudentDocuments>> GetDocumentsAsync(int studentId);
        
        /// <summary>
        /// Past Academic Info List
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="studentId"></param>
        /// <returns></returns>
        Task<List<DtoForStudentPastAcademicHistory>> GetPastAcademicInfoAsync(int studentId);

        /// <summary>
        /// Upload Documents
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="documentUpload"></param>
        /// <returns></returns>
        Task UploadDocumentAsync(DtoForStudentDocumentUpload documentUpload);

        /// <summary>
        /// Remove Documents
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="studentId"></param>
        /// <param name="documentUrl"></param>
        /// <param name="documentId"></param>
        /// <returns></returns>
        Task RemoveDocumentAsync(int studentId, string documentUrl, int documentId);

        /// <summary>
        /// Remove Profile Picture
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="studentId"></param>
        /// <param name="profilePictureUrl"></param>
        /// <returns></returns>
        Task RemoveProfilePictureAsync(int studentId, string profilePictureUrl);

        /// <summary>
        /// Student Routed Bus Stops
        /// </summary>
        /// <remarks>
        /// Route for client side : api/studentInfo/[controller]/[action]
        /// </remarks>
        /// <param name="studentId"></param>
        /// <returns></returns>
        Task<DtoForBusRouteStopTracking> GetStudentBusRouteStopsAsync(int studentId);

        Task<DtoForStudentDetail> GetStudentDetailAsync(int studentId);

        Task<DtoForParent> GetStudentParentDetailAsync(int studentId);

        Task<int> UpdateParentAsync(DtoForParent parent);

        Task<int> InsertAsync(DtoForStudentRegistration registration);

        Task<int> UpdateAsync(CYRODEX.Shared.Scoms.DtoForStudentInfoes studentInfoes);
    }
}
