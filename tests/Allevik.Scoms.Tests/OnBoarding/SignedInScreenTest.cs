using System.Net.Http.Json;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using Blazored.LocalStorage;
using Bunit;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Services.OnBoarding;
using CYRODEX.UI.Components.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Allevik.Scoms.Tests;

/// <summary>A module screen under bunit as a signed-in user sees it: every CYRODEX client over the API stand-in,
/// local storage answering from the login, toasts recorded.</summary>
public abstract class SignedInScreenTest : BunitContext
{
    protected readonly WebApplicationFactory<Program> Api = new();
    protected readonly RecordedToasts Toasts = new();
    protected JsonObject Login = [];
    /// <summary>Method and path with query of each request the screen sent.</summary>
    protected readonly System.Collections.Concurrent.ConcurrentQueue<string> Sent = [];
    /// <summary>Set by a test: answers arrive later, off the renderer's thread, as over a network on a device.</summary>
    protected bool AnswerLater { get; set; }

    /// <summary>The app's settings as they were before the test, put back after it.</summary>
    private readonly Dictionary<PropertyInfo, object?> settings = typeof(ScomsConfig).GetProperties(BindingFlags.Public | BindingFlags.Static)
        .Where(p => p.CanWrite).ToDictionary(p => p, p => p.GetValue(null));

    protected SignedInScreenTest()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        JSInterop.Setup<int>("calculatePageSize").SetResult(10);
        // bunit records JS calls in a dictionary that is not thread-safe, and screens focus inputs from
        // continuations off the renderer's thread: the focus entry is made here, before any screen runs.
        _ = JSInterop.JSRuntime.InvokeVoidAsync("Blazor._internal.domWrapper.focus");
        Services.AddBlazoredLocalStorage();
        Services.AddNEAPESUI();
        Services.AddScoped<AlertStateHandler>();
        Services.AddScoped<GridColumnsStateHandler>();
        // The app's own helpers that screens inject, as MauiProgram registers them.
        Services.AddScoped<JsInteropService>();
        Services.AddScoped<DebounceService>();
        Services.AddScoped<StateContainerService>();
        Services.AddScoped<StaffGridStateHandler>();
        Services.AddScoped<StudentGridStateHandler>();
        Services.AddScoped<BarCodeService>();
        Services.AddScoped<CYRODEX.Shared.ExcelService.IExcelFileManager, CYRODEX.Shared.ExcelService.ExcelFileManager>();
        Services.AddScoped<CYRODEX.UI.Components.Interface.IToastService>(_ => Toasts);
        Services.AddScoped(_ => Api.CreateDefaultClient(new Recorder(Sent, () => AnswerLater)));
        Services.AddScoped<AuthenticationStateProvider, AuthStateProvider>();
        foreach (var type in typeof(StudentOnBoardingClient).Assembly.GetTypes().Where(t => t is { IsClass: true, IsAbstract: false, Namespace: not null } && t.Namespace.StartsWith("CYRODEX.Client.Services")))
            foreach (var contract in type.GetInterfaces().Where(i => i.Namespace?.StartsWith("CYRODEX.Client.Interface") == true))
                Services.TryAddScoped(contract, type);
        // The app's own clients and services (Allevik.Scoms.Shared), as MauiProgram registers them.
        foreach (var type in typeof(Allevik.Scoms.Shared.Services.HttpClientHelper).Assembly.GetTypes().Where(t => t is { IsClass: true, IsAbstract: false, IsGenericTypeDefinition: false, Namespace: not null } && t.Namespace.StartsWith("Allevik.Scoms.Shared.Services")))
            foreach (var contract in type.GetInterfaces().Where(i => i.Namespace?.StartsWith("Allevik.Scoms.Shared.Interface") == true))
                Services.TryAddScoped(contract, type);
        // Master data, PDFs and exports are no job of these screens:
        // stand-ins that answer empty.
        Services.AddScoped(_ => DispatchProxy.Create<IMasterDataService, EmptyAnswers>());
        Services.AddScoped(_ => DispatchProxy.Create<IPdfGenerationService, EmptyAnswers>());
        Services.AddScoped(_ => DispatchProxy.Create<IExportService, EmptyAnswers>());
    }

    protected async Task SignInAsync(string user, string password)
    {
        var answer = await Api.CreateClient().PostAsJsonAsync("/authorization/api/1/Account/login", new { userName = user, password });
        Login = (await answer.Content.ReadFromJsonAsync<JsonObject>())!;
        // Stored as the app stores them: typed, so local storage reads them back by their C# names.
        Store("orgnInfo", Login.Deserialize<CYRODEX.Shared.Dtos.Auth.DtosForOrgnAuthResponse>(JsonSerializerOptions.Web));
        Store("years", Login["Years"].Deserialize<List<CYRODEX.Shared.Scoms.DtoForYear>>(JsonSerializerOptions.Web));
    }

    /// <summary>Stores the signed-in login without its employee info, as an account without one has it.</summary>
    protected void StoreLoginWithNoEmployeeInfo()
    {
        var orgnInfo = Login.Deserialize<CYRODEX.Shared.Dtos.Auth.DtosForOrgnAuthResponse>(JsonSerializerOptions.Web)!;
        orgnInfo.EmployeeInfo = null;
        Store("orgnInfo", orgnInfo);
    }

    protected void Store(string key, object? value) =>
        JSInterop.Setup<string>("localStorage.getItem", key).SetResult(JsonSerializer.Serialize(value));

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (!disposing) return;
        Api.Dispose();
        foreach (var (setting, value) in settings) setting.SetValue(null, value);
    }

    private sealed class Recorder(System.Collections.Concurrent.ConcurrentQueue<string> sent, Func<bool> later) : DelegatingHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            sent.Enqueue($"{request.Method} {Uri.UnescapeDataString(request.RequestUri!.PathAndQuery)}");
            if (later()) return Task.Run(async () =>
            {
                await Task.Delay(20, cancellationToken);
                return await base.SendAsync(request, cancellationToken);
            }, cancellationToken);
            // Answered before returning, so the screens' ConfigureAwait(false) continuations stay on the renderer's thread.
            var response = Task.Run(async () =>
            {
                var answer = await base.SendAsync(request, cancellationToken);
                await answer.Content.LoadIntoBufferAsync(cancellationToken);
                return answer;
            }).GetAwaiter().GetResult();
            return Task.FromResult(response);
        }
    }

    public class EmptyAnswers : DispatchProxy
    {
        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            if (!method!.ReturnType.IsGenericType) return Task.CompletedTask;
            var result = method.ReturnType.GetGenericArguments()[0];
            return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(result).Invoke(null, [Activator.CreateInstance(result)]);
        }
    }

    protected sealed class RecordedToasts : CYRODEX.UI.Components.Interface.IToastService
    {
        public List<string> Errors { get; } = [];
        public List<string> Successes { get; } = [];
        public void ShowSuccess(string title, int? timeout = default) => Successes.Add(title);
        public void ShowWarning(string title, bool useAlertContainer = true, int? timeout = default) => Errors.Add(title);
        public void ShowError(string title, bool useAlertContainer = true, int? timeout = default) => Errors.Add(title);
        public void ShowInfo(string title, int? timeout = default) { }
    }
}
