/*
 * Renders single utilities components with bunit against hand-built fakes in place of the app's
 * services. Fake is a DispatchProxy that turns any interface into an object whose every method
 * answers through one Answer delegate and logs the call into Calls. The constructor registers the
 * toast service as such a fake, so tests check which toasts were shown by reading _toast.Calls.
 * Tests register their other fakes before the first Render, because bunit does not accept new
 * services once a component has been rendered.
 */
using System.Reflection;
using System.Security.Claims;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Meeting;
using Allevik.Scoms.Utilities.Components.Meeting;
using Allevik.Scoms.Utilities.Components.Notices;
using Allevik.Scoms.Utilities.Components.SmsPortal;
using Blazored.LocalStorage;
using Bunit;
using CYRODEX.UI.Components.Extensions;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Client.Interface.Notification;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.Meeting;
using CYRODEX.Shared.Scoms;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Tests;

public class UtilitiesComponentTests : BunitContext
{
    public class Fake : DispatchProxy
    {
        /// <summary>
        /// Receives the method name and the arguments, with an empty array when the call has none;
        /// the default answer is null, so a method whose caller awaits a Task or uses a value needs
        /// an Answer set by the test.
        /// </summary>
        public Func<string, object?[], object?> Answer { get; set; } = (_, _) => null;
        public List<string> Calls { get; } = [];

        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            // An entry is the method name, plus ": text" when the first argument is a string; for
            // example ShowError("No credit left") logs "ShowError: No credit left".
            Calls.Add(method!.Name + (args?.FirstOrDefault() is string text ? ": " + text : ""));
            return Answer(method.Name, args ?? []);
        }

        public static (T Service, Fake Fake) Of<T>() where T : class
        {
            var service = Create<T, Fake>();
            // DispatchProxy.Create returns an instance of Fake that also implements T, so casting
            // the same object back reaches Answer and Calls.
            return (service, (Fake)(object)service);
        }
    }

    /// <summary>
    /// An anonymous principal with no claims; the roles that the notice view filters on come from
    /// the faked IAuthService in that test.
    /// </summary>
    private class NoUser : AuthenticationStateProvider
    {
        public override Task<AuthenticationState> GetAuthenticationStateAsync() => Task.FromResult(new AuthenticationState(new ClaimsPrincipal()));
    }

    private readonly Fake _toast;

    public UtilitiesComponentTests()
    {
        // ColorPalette is static config shared across tests; ??= fills it only when no palette has
        // been set yet.
        ScomsConfig.ColorPalette ??= new ColorPalette();
        JSInterop.Mode = JSRuntimeMode.Loose;
        // As in SignedInScreenTest: the focus entry of bunit's unsafe call log is made before dialogs focus off the renderer's thread.
        _ = JSInterop.JSRuntime.InvokeVoidAsync("Blazor._internal.domWrapper.focus");
        Services.AddNEAPESUI();
        var (toast, fake) = Fake.Of<IToastService>();
        _toast = fake;
        // Of<T> returns the service typed as IToastService, so AddSingleton registers it under
        // that interface, and being added after AddNEAPESUI, it is the one resolved.
        Services.AddSingleton(toast);
    }

    [Fact]
    public void TemplateDesignListsTheFieldsOfEachTypeWithTheInactiveOnesInPink()
    {
        Services.AddBlazoredLocalStorage();
        Services.AddSingleton(Fake.Of<CYRODEX.Client.Interface.General.ITemplateDesignClient>().Service);

        var cut = Render<Allevik.Scoms.Utilities.Components.TemplateDesign.DraggableTemplateDesignComponent>(p => p
            .Add(x => x.TemplateMaster, new CYRODEX.Shared.General.TemplateMasterDto())
            .Add(x => x.TemplateDetails, [new() { Type = 2, DisplayName = "Student Name", IsActive = true }, new() { Type = 2, DisplayName = "Old Field" }]));

        // The XOR keeps only elements whose text holds exactly one of the two field names, which
        // drops outer containers that hold both; the active field gets #FFF and the inactive one
        // #FFEBEB.
        Assert.Equal(["background-color:#FFF", "background-color:#FFEBEB"],
            cut.FindAll("[style^='background-color:#FF']").Where(e => e.TextContent.Contains("Student Name") ^ e.TextContent.Contains("Old Field")).Select(e => e.GetAttribute("style")));
    }

    [Fact]
    public void NoticeViewShowsPublishedNoticesForTheUsersAudienceOnly()
    {
        var (notices, noticeFake) = Fake.Of<INoticeService>();
        // Every method of the notice fake returns the same four notices: one each for parents,
        // staff and all, plus an unpublished one for all.
        noticeFake.Answer = (_, _) => Task.FromResult(new List<DtoForNotice>
        {
            new() { Title = "For parents", Audience = Audience.Parents, IsPublished = true, CreatedDateTime = DateTime.UtcNow },
            new() { Title = "For staff", Audience = Audience.Employee, IsPublished = true, CreatedDateTime = DateTime.UtcNow },
            new() { Title = "For all", Audience = Audience.All, IsPublished = true, CreatedDateTime = DateTime.UtcNow },
            new() { Title = "Draft", Audience = Audience.All, IsPublished = false, CreatedDateTime = DateTime.UtcNow },
        });
        var roles = new List<string> { "Parent" };
        var (auth, authFake) = Fake.Of<IAuthService>();
        // The delegate captures the list itself, so changing roles[0] later changes the roles the
        // next rendered view receives.
        authFake.Answer = (_, _) => Task.FromResult(roles);
        Services.AddSingleton(notices);
        Services.AddSingleton(auth);
        Services.AddSingleton<AuthenticationStateProvider>(new NoUser());
        Services.AddSingleton(Fake.Of<IPreviewer>().Service);
        Services.AddBlazoredLocalStorage();

        var cut = Render<NoticeViewComponent>();
        cut.WaitForAssertion(() => Assert.Contains("For all", cut.Markup));
        Assert.Contains("For parents", cut.Markup);
        Assert.DoesNotContain("For staff", cut.Markup);
        Assert.DoesNotContain("Draft", cut.Markup);

        roles[0] = "Employee";
        var staff = Render<NoticeViewComponent>(p => p.Add(x => x.TotalNotices, 2));
        staff.WaitForAssertion(() => Assert.Contains("For staff", staff.Markup));
        Assert.DoesNotContain("For parents", staff.Markup);
        Assert.Contains("For all", staff.Markup);

        roles[0] = "Student";
        var other = Render<NoticeViewComponent>();
        // No notice matches the Student role, so the test waits for loading to finish, which is
        // when the spinner goes, before checking that no "For ..." title appears.
        other.WaitForAssertion(() => Assert.DoesNotContain("spinner", other.Markup));
        Assert.DoesNotContain("For", other.Markup);
    }

    [Fact]
    public void SmsEntryKeepsTheDialogOpenOnAServiceErrorAndClosesAfterASend()
    {
        var (sms, smsFake) = Fake.Of<ISmsService>();
        // The first send gets the error reply and the second gets the success, in queue order.
        var replies = new Queue<SmsResponseDto>([new() { Error = true, Message = "No credit left" }, new() { Error = false, Message = "Sent" }]);
        // Answered later, off the renderer's thread, as over a network.
        smsFake.Answer = (_, _) => Task.Run(async () => { await Task.Delay(20); return replies.Dequeue(); });
        Services.AddSingleton(sms);
        var closed = new List<bool>();
        // The screen that opened the dialog re-renders when told it closed, as the profiles do.
        var opener = Render<Opener>();

        var empty = Render<SmsEntryComponent>(p => p.Add(x => x.PhoneNumbers, []).Add(x => x.Message, "Hello"));
        // An empty number list leaves the send button disabled.
        Assert.True(empty.Find("button.btn-primary").HasAttribute("disabled"));

        // The close callback is bound to opener.Instance, so reporting the close goes through that
        // component and re-renders it, as the screen that opens the dialog would.
        var cut = Render<SmsEntryComponent>(p => p.Add(x => x.PhoneNumbers, ["9800000001"]).Add(x => x.Message, "Hello").Add(x => x.OnClose, EventCallback.Factory.Create<bool>(opener.Instance, (bool sent) => closed.Add(sent))));
        cut.Find("button.btn-primary").Click();
        cut.WaitForAssertion(() => Assert.Contains("ShowError: No credit left", _toast.Calls));
        cut.WaitForAssertion(() => Assert.Equal("Send", cut.Find("button.btn-primary").TextContent));
        // The error kept the dialog open: OnClose was not invoked.
        Assert.Empty(closed);

        cut.Find("button.btn-primary").Click();
        cut.WaitForAssertion(() => Assert.Equal([true], closed));
        Assert.Contains("ShowSuccess: Sent", _toast.Calls);
        // Only the first reply produced an error toast.
        Assert.Single(_toast.Calls, c => c.StartsWith("ShowError"));
        // The first argument of SendSmsAsync is the number list, not a string, so its log entry is
        // the bare method name.
        Assert.Equal(2, smsFake.Calls.Count(c => c == "SendSmsAsync"));
    }

    /// <summary>
    /// An empty component that only receives the dialog's close callback.
    /// </summary>
    private class Opener : ComponentBase;

    [Fact]
    public void ZoomAppEntryWarnsAtTheFirstEmptyFieldAndSavesWhenComplete()
    {
        var (employees, employeesFake) = Fake.Of<IEmployeeInfoClient>();
        employeesFake.Answer = (_, _) => Task.FromResult(new List<DtoForEmployeeDashboard> { new() { StaffId = 7, FirstName = "Asha" } });
        var (zoom, zoomFake) = Fake.Of<IZoomAppService>();
        DtoForZoomApp? saved = null;
        // GetZoomAppAsync returns the stored app 3, whose StaffId 7 matches the one employee; any
        // other call counts as the save, which records its first argument and reports success when
        // that argument is non-null.
        zoomFake.Answer = (name, args) => name == "GetZoomAppAsync"
            ? Task.FromResult(new DtoForZoomApp { AppId = 3, StaffId = 7, AppName = "Classes" })
            : Task.FromResult(new DtoForResponse { IsSuccess = (saved = (DtoForZoomApp)args[0]!) != null });
        Services.AddSingleton(employees);
        Services.AddSingleton(zoom);
        var closed = new List<bool>();

        var cut = Render<ZoomAppEntryDialogComponent>(p => p.Add(x => x.AppId, 3L).Add(x => x.OnClose, (bool ok) => closed.Add(ok)));
        cut.WaitForAssertion(() => Assert.Contains("Update Zoom App", cut.Markup));
        cut.Find("button.btn-primary").Click();
        // The first click, with the client id empty, only warns, and nothing is saved.
        cut.WaitForAssertion(() => Assert.Contains("ShowWarning: Enter the client id", _toast.Calls));
        Assert.Null(saved);

        cut.Find("input[placeholder='Enter Client Id']").Input("abc");
        cut.Find("input[placeholder='Enter Client Secret']").Input("s3cret");
        cut.Find("button.btn-primary").Click();
        // With the id and secret filled in, the redirect uri is the next empty field to be named.
        cut.WaitForAssertion(() => Assert.Contains("ShowWarning: Enter the redirect uri", _toast.Calls));

        cut.Find("input[placeholder='Enter Redirect Uri']").Input("https://school.example/zoom");
        cut.Find("button.btn-primary").Click();
        cut.WaitForAssertion(() => Assert.Equal([true], closed));
        // StaffId 7 was not typed in; it comes from the loaded app.
        Assert.Equal(("abc", "s3cret", 7), (saved!.ClientId, saved.ClientSecret, saved.StaffId));
        Assert.Contains("ShowSuccess: Zoom App Submitted", _toast.Calls);
    }
}
