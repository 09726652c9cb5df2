/*
 * Runs two lesson plan checks. The first uses the HRM and lesson plan clients against the app
 * hosted in memory by WebApplicationFactory. The second runs the page's getQuillHTML script under
 * node.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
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
        // WebApplicationFactory hosts Program in memory, and the client it creates sends its
        // requests there.
        using var factory = new WebApplicationFactory<Program>();
        var http = factory.CreateClient();

        var subjects = await new EmployeeInfoClient(http).GetTeacherSubjectsAsync(1, 1, 1);
        // Only class 1 subjects are compared, and the order of the subjects is part of the check.
        Assert.Equal(["English", "Mathematics"], subjects!.Where(s => s.ClassId == 1).Select(s => s.SubjectName));

        var plans = new LessonPlanClient(http);
        // The plan is submitted and then listed with the same class, subject, teacher and office,
        // so the single listed plan must be the one just kept.
        Assert.True((await plans.SubmitYearlyLessonPlanAsync(new DtoForYearlyLessonPlan { ClassId = 1, SubjectId = 2, TeacherId = 1, OfficeId = 1, EstimatedPeriod = 6, Lesson = "Algebra" })).IsSuccess);
        var listed = await plans.GetYearlyLessonPlansAsync(new YearlyLessonPlanFilter { ClassId = 1, SubjectId = 2, TeacherId = 1, OfficeId = 1, PageNumber = 1, PageSize = 10 });
        Assert.Equal("Algebra", Assert.Single(listed).Lesson);
    }

    [Fact]
    public async Task ALessonsTextIsTakenFromTheEditorWithoutThePagesRenderMarkers()
    {
        var root = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(root.FullName, "Allevik.Scoms.sln"))) root = root.Parent!;
        // The page's getQuillHTML, run by node on an editor element as the page renders it.
        var getHtml = Regex.Match(File.ReadAllText(Path.Combine(root.FullName, "014_Allevik", "wwwroot", "js", "app.js")), @"getQuillHTML: (.+),\r?\n").Groups[1].Value;
        // Calls that function in node on an element whose innerHTML holds Blazor's <!--!-->
        // markers, and prints the result.
        using var node = Process.Start(new ProcessStartInfo("node", ["-e", $"console.log(({getHtml})({{ innerHTML: '<!--!-->Unit one: <b>Greetings</b><!--!-->' }}))"]) { RedirectStandardOutput = true })!;

        // The markers are removed and the lesson's own markup is kept.
        Assert.Equal("Unit one: <b>Greetings</b>", (await node.StandardOutput.ReadToEndAsync()).Trim());
    }
}
