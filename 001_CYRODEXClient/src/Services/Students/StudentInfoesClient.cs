/*
 * Wraps the student endpoints of the scomsinfo web API behind the IStudentInfoesClient interface,
 * with each method making one HTTP call on the shared HttpClient and turning the reply into DTOs.
 * The constructor hands that HttpClient and the optional local storage service to
 * HttpClientHelper.SetTokenInHeader once, before any request is made. The methods fall into three
 * groups. Write calls POST or PUT a DTO and deserialize the reply body as Response. Read calls
 * either let HttpRequestException reach the caller or catch it and map 204 or 404 to an empty or
 * null result. A last group reads a bare int from the body.
 */
using System.Net.Http.Json;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using Blazored.LocalStorage;
using System.Net.Http.Headers;
using CYRODEX.Client.Helpers;

namespace CYRODEX.Client.Services.Students;

/// <summary>
/// Keeps no per-request state of its own, so every method depends only on its arguments and on
/// whatever is already configured on the injected HttpClient.
/// </summary>
public class StudentInfoesClient : IStudentInfoesClient
{
    private readonly HttpClient httpClient;
    /// <summary>
    /// Can be null, because the constructor parameter defaults to null; it is only passed on to the
    /// helper and is not read by any method here.
    /// </summary>
    private readonly ILocalStorageService localStorageService;

    public StudentInfoesClient(HttpClient httpClient, ILocalStorageService localStorageService=null)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        // Runs only once, at construction, and not again before each request.
        Helpers.HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
    }

    /// <summary>
    /// Sets the pattern that every Response-returning method follows. The status code is never
    /// checked, so an error reply's body is deserialized the same way as a success. An empty body
    /// makes Deserialize throw JsonException, while a literal JSON null returns null.
    /// </summary>
    public async Task<Response> AddNewStudentAsync(DtoForStudentMain studentMain)
    {

        
        var response = await this.httpClient.PostAsJsonAsync("/scomsinfo/api/1/studentinfoes/addnewstudent", studentMain).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        // Case-insensitive matching lets a camelCase key in the reply, such as "status", bind to a
        // PascalCase property, such as Status.
        return System.Text.Json.JsonSerializer.Deserialize<Response>(context, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }
    
    public async Task<Response> GenerateUniqueIdentityAsync(int studentId)
    {

        
        // The id travels twice, as the studentId query value and as the JSON body (a bare number,
        // e.g. 42), so both sides carry the same value.
        var response = await this.httpClient.PostAsJsonAsync($"/scomsinfo/api/1/StudentInfoes/generateuniqueidentity?studentId={studentId}",studentId).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return System.Text.Json.JsonSerializer.Deserialize<Response>(context, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }

    public async Task<Response> ImportBulkStudentsAsync(DtoForBulkStudentImport studentImport)
    {

        
        // A bulk import goes through in one POST; any per-row outcome can only come back inside
        // the single Response.
        var response = await this.httpClient.PostAsJsonAsync("/scomsinfo/api/1/studentinfoes/importbulkstudents", studentImport).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return System.Text.Json.JsonSerializer.Deserialize<Response>(context, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }

    public async Task<DtoForStudentMain> GetStudentInfoAsync(int studentId)
    {
        try
        {
            // A fresh empty DTO is the second argument here, and the catch below also returns a
            // fresh one, so callers get a non-null object rather than null for "no such student".
            return await httpClient.GetFromJsonOrAsync<DtoForStudentMain>($"/scomsinfo/api/1/studentinfoes/studentinfo?studentId={studentId}", new DtoForStudentMain()).ConfigureAwait(false);
        }catch(HttpRequestException ex)
        {
            //no content (204) is answered above without reading the empty body; a 404 throws here.
            if(ex.StatusCode == System.Net.HttpStatusCode.NoContent || ex.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                return new DtoForStudentMain();
            }
            // Any other status, such as 401 or 500, is rethrown unchanged, so the caller still
            // sees ex.StatusCode.
            throw;
        }
    }
    
    public async Task<DtoForStudentMain> GetStudentInfoAsync(string uniqueIdentity)
    {
        try
        {
            // uniqueIdentity is concatenated as given; a null appends nothing, so the query ends
            // with "uniqueidentity=" and no value.
            return await httpClient.GetFromJsonOrAsync<DtoForStudentMain>("/scomsinfo/api/1/studentinfoes/studentinfobybarcode?uniqueidentity="+uniqueIdentity, new DtoForStudentMain()).ConfigureAwait(false);
        }catch(HttpRequestException ex)
        {
            //no content (204) is answered above without reading the empty body; a 404 throws here.
            if(ex.StatusCode == System.Net.HttpStatusCode.NoContent || ex.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                return new DtoForStudentMain();
            }
            throw;
        }
    }
    
     public async Task<DtoForStudentMain> GetStudentMainInfoAsync(int studentId)
    {
        try
        {
            // Same shape as the id lookup above but a different endpoint, so the fields filled in
            // the returned DTO depend on which one the caller picks.
            return await httpClient.GetFromJsonOrAsync<DtoForStudentMain>($"/scomsinfo/api/1/studentinfoes/getstudentmaininfo?studentId={studentId}", new DtoForStudentMain()).ConfigureAwait(false);
        }catch(HttpRequestException ex)
        {
            //no content (204) is answered above without reading the empty body; a 404 throws here.
            if(ex.StatusCode == System.Net.HttpStatusCode.NoContent || ex.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                return new DtoForStudentMain();
            }
            throw;
        }
    }
    public async Task<DtoForStudentProfile> StudentProfileAsync(int studentId)
    {
        try
        {
            // Unlike the other single-record reads, the fallback here is null, so both the 204
            // path and the catch give null and callers must null-check.
            return await httpClient.GetFromJsonOrAsync<DtoForStudentProfile>($"/scoms/api/1/studentinfoes/studentprofilebyid?studentId={studentId}", null).ConfigureAwait(false);
        }catch(HttpRequestException ex)
        {
            //no content (204) is answered above without reading the empty body; a 404 throws here.
            if(ex.StatusCode == System.Net.HttpStatusCode.NoContent || ex.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                return null;
            }
            throw;
        }
    }

   public async Task<List<DtoForStudentShortInfo>> GetStudentShortInfoAsync(short yearId, short officeId)
   {
        // No catch, so any failed status reaches the caller as HttpRequestException. The path has
        // no leading slash, and with a BaseAddress that has a path segment it resolves relative to
        // that segment, whereas paths starting with "/" resolve from the host root.
        return await httpClient
               .GetFromJsonAsync<List<DtoForStudentShortInfo>>($"scomsinfo/api/1/StudentInfoes/studentshortinfo?yearId={yearId}&officeId={officeId}")
                .ConfigureAwait(false);
   }

   public async Task<IEnumerable<DtoForStudentShortInfo>> GetStudentsShortInfoAsync(List<int> studentIds)
   {
        // The id list is the JSON array body, e.g. [3,7,9]. An empty list is still sent, and the
        // reply decides what comes back.
        var response = await this.httpClient.PostAsJsonAsync("scomsinfo/api/1/StudentInfoes/getstudentsprofile",studentIds).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return System.Text.Json.JsonSerializer.Deserialize<IEnumerable<DtoForStudentShortInfo>>(context, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
   }

    /// <summary>
    /// Leaving out sectionId sends sectionId=0 in the query.
    /// </summary>
    public async Task<List<DtoForStudentInfo>> GetStudentInfoListAsync(short yearId, short officeId, short classId, short groupId, short sectionId = 0)
     {
         try
         {
           return await httpClient.GetFromJsonOrAsync<List<DtoForStudentInfo>>($"/scomsinfo/api/1/StudentInfoes/studentinfolist?yearId={yearId}&officeId={officeId}&classId={classId}&groupId={groupId}&sectionId={sectionId}", new List<DtoForStudentInfo>()).ConfigureAwait(false);
        }
         catch (HttpRequestException ex)
        {
            //no content (204) is answered above without reading the empty body; a 404 throws here.
            if(ex.StatusCode == System.Net.HttpStatusCode.NoContent || ex.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                return new List<DtoForStudentInfo>();
            }
            // The new exception carries a message and the original as InnerException, but its own
            // StatusCode is null, so callers must look at InnerException for the status.
            throw new HttpRequestException("Having issue while processing the request", ex);
        }
     }

     public async Task<Response> UpdateStudentBusRouteStopAsync(DtoForStudentBusRouteStop studentBusRouteStop)
     {
        
        // Same POST-then-deserialize steps as AddNewStudentAsync, with the bus route and stop DTO
        // as the body.
        var response = await this.httpClient.PostAsJsonAsync("/scomsinfo/api/1/StudentInfoes/busrouteupdate", studentBusRouteStop).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return System.Text.Json.JsonSerializer.Deserialize<Response>(context, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
     }
     
    public async Task<Response> UpdateScholarTypeAsyc(DtoForUpdateDsBr updateDsBr)
    {
        
        // Posts to the updatedsbr endpoint even though the method name differs; only the URL
        // decides which server action runs.
        var response = await this.httpClient.PostAsJsonAsync("/scomsinfo/api/1/StudentInfoes/updatedsbr", updateDsBr).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return System.Text.Json.JsonSerializer.Deserialize<Response>(context, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }

    public async Task<Response> UpdateStudentDetailAsync(DtoForStudentDetail studentDetail)
    {

        
        // PUT rather than POST, but otherwise the same unchecked read and deserialize of the
        // Response body.
        var response = await this.httpClient.PutAsJsonAsync("/scomsinfo/api/1/studentinfoes/updatestudentdetail", studentDetail).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return System.Text.Json.JsonSerializer.Deserialize<Response>(context, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }

    public async Task<List<DtoForStudentDetail>> GetAcademicDetailsAsync(int studentId)
    {
        // No catch, so 404 and other failures reach the caller as HttpRequestException instead of
        // an empty list.
        return await this.httpClient.GetFromJsonAsync<List<DtoForStudentDetail>>($"/scomsinfo/api/1/studentinfoes/academicdetails?studentId={studentId}")
            .ConfigureAwait(false);
    }

    public async Task<DtoForStudentAcademicInfo> GetAcademicInfoAsync(int studentId)
    {
        // Same as the academic details read: one object, with no fallback.
        return await this.httpClient.GetFromJsonAsync<DtoForStudentAcademicInfo>($"/scomsinfo/api/1/StudentInfoes/academicinfo?studentId={studentId}")
            .ConfigureAwait(false);
    }

    public async Task<Response> SubmitPastAcademicInfoAsync(DtoForStudentPastAcademicHistory academicHistory)
    {

        // POSTs a single history record; reading it back goes through GetPastAcademicInfoAsync.
        var response = await this.httpClient.PostAsJsonAsync("/scomsinfo/api/1/StudentInfoes/savepastacademichistory", academicHistory).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return System.Text.Json.JsonSerializer.Deserialize<Response>(context, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }

    public async Task<List<DtoForStudentPastAcademicHistory>> GetPastAcademicInfoAsync(int studentId)
    {
        return await this.httpClient.GetFromJsonAsync<List<DtoForStudentPastAcademicHistory>>($"/scomsinfo/api/1/StudentInfoes/pastacademichistory?studentID={studentId}")
            .ConfigureAwait(false);
    }

    public async Task<List<DtoForStudentTransportationHistory>> GetTransportationHistoryAsync(int studentId)
    {
        try{
            // Any HttpRequestException leaves the catch without a rethrow and falls through to the
            // final return, so 204, 404, 500 and network failures all yield null and cannot be
            // told apart. Other exception types, such as JsonException, still propagate.
            return await this.httpClient.GetFromJsonOrAsync<List<DtoForStudentTransportationHistory>>($"/scomsinfo/api/1/StudentInfoes/transportationhistory?studentID={studentId}", null).ConfigureAwait(false);
        }catch (HttpRequestException ex)
        {
            //no content (204) is answered above without reading the empty body; any failed status throws here.
            if(ex.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                return null;
            }
            
        }
        return null;
    }

    public async Task<List<DtoForDsBrHistory>> GetDsBrHistoryAsync(int studentId)
    {

        // Created before the call so a 404 can return it as an empty list. On success it is
        // replaced by the deserialized reply, which is null if the body is JSON null.
        var response = new List<DtoForDsBrHistory>();
        try
        {
           response = await this.httpClient.GetFromJsonAsync<List<DtoForDsBrHistory>>($"/scomsinfo/api/1/StudentInfoes/dsbrhistory?studentId={studentId}")
            .ConfigureAwait(false); 
        }
        catch (HttpRequestException ex)
        {
            if(ex.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                return response;
            }
            // Failures other than 404 are rethrown with their status intact.
            throw;
        }
        return  response;
    }

    public async Task RemoveProfilePictureAsync(int studentId, string profilePictureUrl)
    {
        
       // The reply is discarded unchecked, so a failed delete goes unnoticed here.
       // EscapeDataString keeps the URL a single query value: "a/b c.jpg" becomes "a%2Fb%20c.jpg",
       // and a null becomes an empty value.
       await httpClient.DeleteAsync($"scomsinfo/api/1/StudentInfoes/removeprofilepicture?studentId={studentId}&profilePictureUrl={Uri.EscapeDataString(profilePictureUrl ?? string.Empty)}").ConfigureAwait(false);
    }

    public async Task RemoveDocumentAsync(int studentId, string documentUrl, int documentId)
    {
       // Both the URL and documentId are sent; the reply is discarded like the profile picture
       // delete.
       await httpClient.DeleteAsync($"scomsinfo/api/1/StudentInfoes/removedocument?studentId={studentId}&documentUrl={Uri.EscapeDataString(documentUrl ?? string.Empty)}&documentId={documentId}")
       .ConfigureAwait(false);
    }

    public async Task<List<DtoForStudentDocuments>> GetDocumentsAsync(int studentId)
    {
        var response = new List<DtoForStudentDocuments>();
        try
        {
             // Same shape as GetDsBrHistoryAsync: 404 gives the empty list, and any other failure
             // is rethrown.
             response = await this.httpClient.GetFromJsonAsync<List<DtoForStudentDocuments>>($"/scomsinfo/api/1/StudentInfoes/documents?studentId={studentId}")
            .ConfigureAwait(false); 
        }
        catch (HttpRequestException ex)
        {
            if(ex.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                return response;
            }
            throw;
        }
        return  response;
    }

    public async Task UploadDocumentAsync(DtoForStudentDocumentUpload documentUpload)
    {
        // The reply is ignored, so the caller gets no status or id back and a failed upload
        // completes normally.
        await this.httpClient.PostAsJsonAsync("/scomsinfo/api/1/StudentInfoes/uploaddocument",documentUpload).ConfigureAwait(false);
    }

   
    /// <summary>
    /// An overload of GetStudentInfoAsync picked by its five short parameters. A single-argument
    /// call with an int or a short resolves to the studentId overload instead, because short
    /// converts to int.
    /// </summary>
    public async Task<List<DtoForStudentInfoDisplayInDashboard>> GetStudentInfoAsync(short yearId, short officeId, short classId, short groupId, short sectionId)
       {
         try
         {
           return await httpClient.GetFromJsonOrAsync<List<DtoForStudentInfoDisplayInDashboard>>($"scomsinfo/api/1/StudentInfoes/getstudentinfoes?yearId={yearId}&officeId={officeId}&classId={classId}&groupId={groupId}&sectionId={sectionId}", new List<DtoForStudentInfoDisplayInDashboard>()).ConfigureAwait(false);
        }
         catch (HttpRequestException ex)
        {
            //no content (204) is answered above without reading the empty body; a 404 throws here.
            if(ex.StatusCode == System.Net.HttpStatusCode.NoContent || ex.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                return new List<DtoForStudentInfoDisplayInDashboard>();
            }
            throw;
        }
     }

     public async Task<List<DtoForTransportationStudents>> GetTransportationStudentsAsync(short yearId, short officeId, int classId=0, int sectionId=0)
       {
         try
         {
           // classId and sectionId default to 0 and are then always sent, e.g.
           // "classId=0&sectionId=0" when only year and office are given.
           return await httpClient.GetFromJsonOrAsync<List<DtoForTransportationStudents>>($"scomsinfo/api/1/StudentInfoes/transportationstudents?yearId={yearId}&officeId={officeId}&classId={classId}&sectionId={sectionId}", new List<DtoForTransportationStudents>()).ConfigureAwait(false);
        }
         catch (HttpRequestException ex)
        {
            //no content (204) is answered above without reading the empty body; a 404 throws here.
            if(ex.StatusCode == System.Net.HttpStatusCode.NoContent || ex.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                return new List<DtoForTransportationStudents>();
            }
            throw;
        }
     }

    public async Task<List<DtoForStudentInfo>> TodayBirthdayListAsync(short yearId, short officeId, string fromDate, string toDate)
     {
         try
         {
           // fromDate and toDate are inserted as given, so their format is whatever the caller
           // passes; nothing here parses or checks them.
           return await httpClient.GetFromJsonOrAsync<List<DtoForStudentInfo>>($"scomsinfo/api/1/StudentInfoes/todaybirthdaylist?yearId={yearId}&officeId={officeId}&fromDate={fromDate}&toDate={toDate}", new List<DtoForStudentInfo>()).ConfigureAwait(false);
        }
         catch (HttpRequestException ex)
        {
            // As in the other list reads, 204 and 404 both give an empty list, while other
            // statuses rethrow unchanged.
            if(ex.StatusCode == System.Net.HttpStatusCode.NoContent || ex.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                return new List<DtoForStudentInfo>();
            }
            throw;
        }
     }

     public async Task<DtoForBusRouteStopTracking> GetStudentBusRouteStopsAsync(int studentId)
     {
         try
         {
           // Has no fallback value, so the catch below decides what every failure looks like to
           // the caller.
           return await httpClient
                  .GetFromJsonAsync<DtoForBusRouteStopTracking>($"/scomsinfo/api/1/StudentInfoes/getstudentbusroutestops?studentId={studentId}")
                   .ConfigureAwait(false);
        }
         catch (HttpRequestException ex)
        {
            if(ex.StatusCode == System.Net.HttpStatusCode.NotFound || ex.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                // Both statuses become the same "Record not found" exception with a null
                // StatusCode; the original is kept as InnerException.
                throw new HttpRequestException("Record not found", ex);
            }
            // Every other failure is wrapped with an empty message, so only InnerException tells
            // the cases apart.
            throw new HttpRequestException("", ex);
        }
     }
     public async Task<Response> UpdateStudentAsync(DtoForStudentMain studentMain)
     {        
        // Hits updatestudentinfo, while UpdateStudentMainAsync below sends the same DTO type to
        // updatestudentmain; the URL chooses the server action.
        var response = await this.httpClient.PutAsJsonAsync("/scomsinfo/api/1/studentinfoes/updatestudentinfo", studentMain).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return System.Text.Json.JsonSerializer.Deserialize<Response>(context, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
     }
     
    public async Task<Response> UpdateStudentMainAsync(DtoForStudentMain studentMain)
     {
        
        // Same PUT-and-deserialize steps as UpdateStudentAsync, with a different endpoint.
        var response = await this.httpClient.PutAsJsonAsync("/scomsinfo/api/1/studentinfoes/updatestudentmain", studentMain).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return System.Text.Json.JsonSerializer.Deserialize<Response>(context, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
     }

    public async Task<Response> UpdateStudentsDetailAsync(List<DtoForStudentDetail> studentDetails)
    {
        
        // The whole list goes as one JSON array in a single PUT, so there is one Response for all
        // rows.
        var response = await this.httpClient.PutAsJsonAsync("/scomsinfo/api/1/studentinfoes/updatestudentdetails", studentDetails).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return System.Text.Json.JsonSerializer.Deserialize<Response>(context, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }

    public async Task<Response> UpgradeStudentAsyncAsync(DtoForStudentUpgrade studentUpgrade)
    {
        
        // Single-student form of the upgrade; the list form follows.
        var response = await this.httpClient.PutAsJsonAsync("/scomsinfo/api/1/studentinfoes/upgradestudent", studentUpgrade).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return System.Text.Json.JsonSerializer.Deserialize<Response>(context, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }

    public async Task<Response> UpgradeStudentsAsyncAsync(List<DtoForStudentUpgrade> studentsUpgrade)
    {
        
        // Sends all upgrades in one request; an empty list is still sent.
        var response = await this.httpClient.PutAsJsonAsync("/scomsinfo/api/1/StudentInfoes/upgradestudents", studentsUpgrade).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return System.Text.Json.JsonSerializer.Deserialize<Response>(context, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }

    
    public async Task<Response> UpdateStudentStatusAsync(DtoForUpdateStudentStatus updateStudentStatus)
     {
        
        // Same unchecked PUT-and-deserialize steps as the other update methods.
        var response = await this.httpClient.PutAsJsonAsync("/scomsinfo/api/1/StudentInfoes/updatestudentstatus", updateStudentStatus).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return System.Text.Json.JsonSerializer.Deserialize<Response>(context, new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
     }

    /// <summary>
    /// The student's current academic detail row.
    /// </summary>
    public async Task<DtoForStudentDetail> GetStudentDetailAsync(int studentId) =>
        await httpClient.GetFromJsonAsync<DtoForStudentDetail>($"/scomsinfo/api/1/studentinfoes/studentdetail?studentId={studentId}").ConfigureAwait(false);

    /// <summary>
    /// The student's parent record.
    /// </summary>
    public async Task<DtoForParent> GetStudentParentDetailAsync(int studentId) =>
        await httpClient.GetFromJsonAsync<DtoForParent>($"/scomsinfo/api/1/studentinfoes/studentparentdetail?studentId={studentId}").ConfigureAwait(false);

    /// <summary>
    /// Saves the parent of a student; the server answers 1 when it is updated.
    /// </summary>
    public async Task<int> UpdateParentAsync(DtoForParent parent)
    {
        // ReadFromJsonAsync<int> needs a bare JSON number. An error body such as an object or text
        // throws JsonException, and the status code is not checked first.
        var response = await httpClient.PutAsJsonAsync("/scomsinfo/api/1/studentinfoes/updateparent", parent).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
    }

    /// <summary>
    /// Registers a new student with its details and parent; the server answers the new student's id.
    /// </summary>
    public async Task<int> InsertAsync(DtoForStudentRegistration registration)
    {
        // Same bare-int read as UpdateParentAsync, so a non-numeric reply throws instead of
        // returning 0.
        var response = await httpClient.PostAsJsonAsync("/scomsinfo/api/1/studentinfoes/insert", registration).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
    }

    /// <summary>
    /// Saves a student's own details; the server answers 1 when it is updated.
    /// </summary>
    public async Task<int> UpdateAsync(CYRODEX.Shared.Scoms.DtoForStudentInfoes studentInfoes)
    {
        // The DTO type is written with its full namespace although CYRODEX.Shared.Scoms is also
        // imported; the reply is read as a bare int like the two methods above.
        var response = await httpClient.PutAsJsonAsync("/scomsinfo/api/1/studentinfoes/update", studentInfoes).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<int>().ConfigureAwait(false);
    }
}
