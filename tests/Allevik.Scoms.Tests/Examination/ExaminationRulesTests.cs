/*
 * Checks in bUnit that the marks entry screen keeps a theory mark equal to the full marks and
 * rejects one above it. After the screen stops loading, the test puts one student and a subject
 * with 75 theory full marks straight into the component's state on its dispatcher. It then
 * re-renders and types 75 and 76 into the mark field.
 */
using Allevik.Scoms.Examination.Components.MarksEntry;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Services;
using Bunit;
using CYRODEX.Shared.Scoms;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

public class ExaminationRulesTests : SignedInScreenTest
{
    public ExaminationRulesTests()
    {
        ScomsConfig.ColorPalette ??= new ColorPalette();
    }

    [Fact]
    public async Task TheoryMarksAboveTheFullMarksAreRejected()
    {
        await SignInAsync("admin", "Admin@123");
        var cut = Render<MarksEntryComponent>();
        var student = new DtoForStudentsMark { StudentId = 1, StudentName = "Asha", RollNo = 1 };
        // The state is replaced only after the spinner is gone, so the screen's own loading does
        // not overwrite it.
        cut.WaitForAssertion(() => Assert.False(cut.Instance.ShowSpinner));
        // One student loaded for a subject of 75 theory full marks.
        await cut.InvokeAsync(() =>
        {
            var entry = cut.Instance;
            entry.Subjects = [new DtoForSubjectsWithMark { SubjectId = 3, SubjectName = "Science" }];
            entry.SubjectId = 3;
            entry.StudentMarkEntry = new DtoForStudentMarkEntry { TheoryFm = 75, StudentsMarks = [student] };
            entry.StudentsMarks = entry.FilteredStudentsMarks = [student];
            entry.ShowStudents = true;
        });
        // Render redraws with the injected state, since setting fields from outside a component
        // does not re-render it.
        cut.Render();

        cut.WaitForAssertion(() => cut.Find("tbody input[type=number]").Input("75"));
        Assert.Equal(75, student.TheoryMark);
        Assert.Empty(Toasts.Errors);

        cut.Find("tbody input[type=number]").Input("76");
        // 76 is one above 75, so the mark is reset to 0 and an error toast is raised.
        cut.WaitForAssertion(() => Assert.Equal(0, student.TheoryMark));
        cut.WaitForAssertion(() => Assert.Contains("Marks cannot be greater than full marks", Toasts.Errors));
    }
}
