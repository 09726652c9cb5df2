using Allevik.Scoms.Shared.Services.Documentation;
using CYRODEX.Client.Services.HRM;
using CYRODEX.Shared.Dtos.Students.Academic;
using Microsoft.AspNetCore.Mvc.Testing;

namespace Allevik.Scoms.Tests;

/// <summary>The lesson plan forms of a teacher: the subjects they teach in their class, a plan kept and listed.</summary>
public class LessonPlanJobTests
{
    [Fact]
    public async Task TeacherSeesTheSubjectsTheyTeachAndTheirYearlyPlanIsListed()
    {
        using var factory = new WebApplicationFactory<Program>();
        var http = factory.CreateClient();

        var subjects = await new EmployeeInfoClient(http).GetTeacherSubjectsAsync(1, 1, 1);
        Assert.Equal(["English", "Mathematics"], subjects!.Where(s => s.ClassId == 1).Select(s => s.SubjectName));

        var plans = new LessonPlanClient(http);
        Assert.True((await plans.SubmitYearlyLessonPlanAsync(new DtoForYearlyLessonPlan { ClassId = 1, SubjectId = 2, TeacherId = 1, OfficeId = 1, EstimatedPeriod = 6, Lesson = "Algebra" })).IsSuccess);
        var listed = await plans.GetYearlyLessonPlansAsync(new YearlyLessonPlanFilter { ClassId = 1, SubjectId = 2, TeacherId = 1, OfficeId = 1, PageNumber = 1, PageSize = 10 });
        Assert.Equal("Algebra", Assert.Single(listed).Lesson);
    }
}
