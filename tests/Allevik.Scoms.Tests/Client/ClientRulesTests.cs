using CYRODEX.Client.Services.Auth;
using CYRODEX.Client.Services.Examination;
using CYRODEX.Client.Services.General;
using CYRODEX.Shared.Dtos.Auth;
using System.Net;
using HrmOverviewClient = CYRODEX.Client.Services.HRM.OverviewClient;

namespace Allevik.Scoms.Tests;

public class ClientRulesTests
{
    [Fact]
    public async Task NotFoundReadsComeBackEmptyAndOtherFailuresThrow()
    {
        var status = HttpStatusCode.NotFound;
        var stub = new ClientStubHandler(_ => ClientStubHandler.Json(status, "{}"));
        var leaveTypes = new LeaveTypeClient(stub.Client());
        var overview = new HrmOverviewClient(stub.Client(), null!);

        Assert.Empty(await leaveTypes.GetLeaveTypesAsync());
        Assert.Null(await leaveTypes.GetLeaveTypeAsync(4));

        status = HttpStatusCode.Unauthorized;
        Assert.Empty(await overview.GetOverviewReportAsync());

        status = HttpStatusCode.InternalServerError;
        await Assert.ThrowsAsync<HttpRequestException>(() => leaveTypes.GetLeaveTypesAsync());
        await Assert.ThrowsAsync<HttpRequestException>(() => overview.GetOverviewReportAsync());
    }

    [Fact]
    public async Task ExamTypeOverloadsCallTheirOwnPaths()
    {
        var stub = new ClientStubHandler(_ => ClientStubHandler.Json(HttpStatusCode.OK, "[]"));
        var examTypes = new ExamTypeService(stub.Client());

        await examTypes.GetAllExamTypesAsync();
        await examTypes.GetAllExamTypesAsync((short)3);
        await examTypes.GetAllExamTypesAsync(42, 2081);

        Assert.Equal(
        [
            "GET /examination/api/1/ExamTypes/examtypes",
            "GET /examination/api/1/ExamTypes/examtypesbylevel?levelId=3",
            "GET /examination/api/1/ExamTypes/examtypesbystudentandyear?studentId=42&yearId=2081",
        ], stub.Sent);
    }

    [Fact]
    public async Task WritesParseTheResponseBodyWhateverTheStatus()
    {
        var stub = new ClientStubHandler(_ => ClientStubHandler.Json(HttpStatusCode.BadRequest, "{\"isSuccess\":false,\"message\":\"Name taken\"}"));

        var response = await new ProductClient(stub.Client()).CreateProductAsync(new DtoForProducts());

        Assert.False(response.IsSuccess);
        Assert.Equal("Name taken", response.Message);
        Assert.Equal("POST /authorization/api/1/Products/createproduct", stub.Sent.Single());
    }
}
