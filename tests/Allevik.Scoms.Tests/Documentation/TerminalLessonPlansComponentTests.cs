using System.Reflection;
using Allevik.Scoms.Documentation.Components.LessonPlans;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Documentation;
using Allevik.Scoms.Shared.Services;
using Bunit;
using Blazored.LocalStorage;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Students.Academic;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Extensions;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

public class TerminalLessonPlansComponentTests : BunitContext
{
    public class Stub : DispatchProxy
    {
        public Dictionary<string, object> Results { get; } = [];
        public List<(string Name, object?[] Args)> Calls { get; } = [];

        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            Calls.Add((method!.Name, args ?? []));
            var type = method.ReturnType;
            if (!type.IsGenericType) return type == typeof(Task) ? Task.CompletedTask : null;
            var result = type.GetGenericArguments()[0];
            var value = Results.TryGetValue(method.Name, out var given) ? given : result.IsGenericType && !result.IsInterface ? Activator.CreateInstance(result) : null;
            return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(result).Invoke(null, [value]);
        }
    }

    private static T Add<T>(IServiceCollection services, Action<Stub>? setup = null) where T : class
    {
        var proxy = DispatchProxy.Create<T, Stub>();
        setup?.Invoke((Stub)(object)proxy);
        services.AddSingleton(proxy);
        return proxy;
    }

    [Fact]
    public void AnAdminsFilterStartsFromTheFirstUpperLevelClassItsFirstSubjectAndExamType()
    {
        Services.AddNEAPESUI();
        Services.AddScoped<GridColumnsStateHandler>();
        Services.AddScoped<JsInteropService>();
        Services.AddScoped<DebounceService>();
        Services.AddBlazoredLocalStorage();
        AddAuthorization();
        JSInterop.Mode = JSRuntimeMode.Loose;
        JSInterop.Setup<int>("calculatePageSize").SetResult(10);
        Add<IToastService>(Services);
        Add<IPreviewer>(Services);
        Add<IExportService>(Services);
        Add<IAssignmentClient>(Services);
        Add<IEmployeeInfoClient>(Services);
        Add<IAuthService>(Services, s => s.Results["GetRolesFromClaimAsync"] = new List<string> { RolesOfUser.ExamController.GetDescription() });
        Add<IMasterDataService>(Services, s => s.Results["GetClassesAsync"] = new List<DtoForStudentClasses>
        {
            new() { ClassId = 1, ClassName = "Three", LevelId = 3 },
            new() { ClassId = 9, ClassName = "Nine", LevelId = 6 }
        });
        var examTypes = Add<IExamTypeService>(Services, s => s.Results["GetAllExamTypesAsync"] = new List<DtoForExamType> { new() { ExamTypeId = 7, ExamType = "First term" }, new() { ExamTypeId = 8 } });
        Add<IClassSubjectService>(Services, s => s.Results["ClassWiseSubjectAsync"] = new List<DtoForClassSubject> { new() { SubjectId = 4, SubjectName = "Science" }, new() { SubjectId = 5 } });
        var plans = Add<ILessonPlanClient>(Services, s => s.Results["GetTerminalLessonPlansAsync"] = new List<DtoForTerminalLessonPlan>
        {
            new() { Id = 3, ClassName = "Nine", SubjectName = "Science", Lesson = "Cells", EstimatedPeriod = 6, TotalCount = 1, EditDataLogs = [] }
        });

        var cut = Render<TerminalLessonPlansComponent>();

        cut.WaitForAssertion(() => Assert.Contains("Cells", cut.Markup));
        var filter = (TerminalLessonPlanFilter)((Stub)(object)plans).Calls.Single(c => c.Name == "GetTerminalLessonPlansAsync").Args[0]!;
        Assert.Equal((9, 4, 7, 0), (filter.ClassId, filter.SubjectId, filter.ExamTypeId, filter.TeacherId));
        Assert.Equal((short)6, ((Stub)(object)examTypes).Calls.Single().Args[0]);
    }
}
