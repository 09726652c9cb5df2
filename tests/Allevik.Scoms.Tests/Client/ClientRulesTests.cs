/*
 * Checks how the HTTP clients treat server answers, using a stub handler that records each request
 * as its method and path. Reads that get a 404 come back empty or null. Other failures throw
 * HttpRequestException. A write parses the response body whatever the status. Each overload
 * reaches its own endpoint.
 */
using CYRODEX.Client.Services.Accounting;
using CYRODEX.Client.Services.Auth;
using CYRODEX.Client.Services.General;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.HRM;
using System.Net;
using EmployeeInfoClient = CYRODEX.Client.Services.HRM.EmployeeInfoClient;
using HrmOverviewClient = CYRODEX.Client.Services.HRM.OverviewClient;

namespace Allevik.Scoms.Tests;

public class ClientRulesTests
{
    [Fact]
    public async Task NotFoundReadsComeBackEmptyAndOtherFailuresThrow()
    {
        // The stub's lambda captures this local, so each later assignment changes the status of
        // every answer that follows it.
        var status = HttpStatusCode.NotFound;
        var stub = new ClientStubHandler(_ => ClientStubHandler.Json(status, "{}"));
        var leaveTypes = new LeaveTypeClient(stub.Client());
        var overview = new HrmOverviewClient(stub.Client(), null!);
        var reports = new ReportClient(stub.Client());

        Assert.Empty(await leaveTypes.GetLeaveTypesAsync());
        Assert.Null(await leaveTypes.GetLeaveTypeAsync(4));
        Assert.Empty(await reports.GetSubLedgerReportsAsync(12, "2081-01-01", "2081-12-30", 1));

        // Only the overview client is asked while the server answers 401, and the test expects an
        // empty result from it rather than an exception.
        status = HttpStatusCode.Unauthorized;
        Assert.Empty(await overview.GetOverviewReportAsync());

        status = HttpStatusCode.InternalServerError;
        await Assert.ThrowsAsync<HttpRequestException>(() => leaveTypes.GetLeaveTypesAsync());
        await Assert.ThrowsAsync<HttpRequestException>(() => overview.GetOverviewReportAsync());
        await Assert.ThrowsAsync<HttpRequestException>(() => reports.GetSubLedgerReportsAsync(12, "2081-01-01", "2081-12-30", 1));
    }

    [Fact]
    public async Task SectionOverloadsCallTheirOwnPaths()
    {
        // AbsolutePath leaves out the query, so getsectionsbyclass?classId=3 still ends in byclass
        // and gets an array. The single-section calls get an object instead.
        var stub = new ClientStubHandler(request => ClientStubHandler.Json(HttpStatusCode.OK, request.RequestUri!.AbsolutePath.EndsWith("sections") || request.RequestUri.AbsolutePath.EndsWith("byclass") ? "[]" : "{}"));
        var sections = new StudentSectionClient(stub.Client());

        await sections.StudentSectionsAsync();
        await sections.StudentSectionsAsync(3);
        await sections.StudentSectionAsync(7);
        await sections.StudentSectionAsync("A", 7);

        Assert.Equal(
        [
            "GET /general/api/1/StudentSections/getsections",
            "GET /general/api/1/StudentSections/getsectionsbyclass?classId=3",
            "GET /general/api/1/StudentSections/getstudentsection?Id=7",
            "GET /general/api/1/StudentSections/getstudentsectionbyname?sectionName=A&Id=7",
        ], stub.Sent);
    }

    [Fact]
    public async Task WritesParseTheResponseBodyWhateverTheStatus()
    {
        // The answer is a 400 that carries a JSON body. The create call is expected to return the
        // parsed failure with its message, not to throw.
        var stub = new ClientStubHandler(_ => ClientStubHandler.Json(HttpStatusCode.BadRequest, "{\"isSuccess\":false,\"message\":\"Name taken\"}"));

        var response = await new ProductClient(stub.Client()).CreateProductAsync(new DtoForProducts());

        Assert.False(response.IsSuccess);
        Assert.Equal("Name taken", response.Message);
        Assert.Equal("POST /authorization/api/1/Products/createproduct", stub.Sent.Single());
    }

    [Fact]
    public async Task AStaffPhotoUpdateTheServerRefusesThrows()
    {
        // Unlike the create call above, this update is expected to throw on the same kind of 400
        // answer.
        var stub = new ClientStubHandler(_ => ClientStubHandler.Json(HttpStatusCode.BadRequest, "{\"isSuccess\":false,\"message\":\"Photo too large\"}"));

        await Assert.ThrowsAsync<HttpRequestException>(() => new EmployeeInfoClient(stub.Client()).UpdateStaffPhotoAsync(new DtoForUpdateStaffPhoto()));
        Assert.Equal("PUT /allevikhrm/api/1/EmployeeInfo/updatestaffphoto", stub.Sent.Single());
    }
}
