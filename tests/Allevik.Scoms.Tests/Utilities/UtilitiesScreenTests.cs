/*
 * Drives the Utilities screens through bunit on top of SignedInScreenTest: meetings, the feed,
 * conversations, notices, SMS sending and its portal, student upgrade, template design, the exam
 * head, GPS devices and the event calendar. Each test signs in, puts session values in storage and
 * opens a screen through Open, which passes the submenu id and URLs that the constructor's
 * permissions describe. Service calls go either to the API from Api.CreateClient, which tests also
 * call directly to seed or read back data, or to RecordingStub, WithOffices or Fake.Of doubles
 * registered before the first render. Results are read from the markup, from Toasts, and from
 * Sent, which holds request lines such as "GET /path?query".
 */
using System.Net.Http.Json;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.ListView;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Utilities.Components.Conversation;
using Allevik.Scoms.Utilities.Components.Meeting;
using Allevik.Scoms.Utilities.Components.Notices;
using Allevik.Scoms.Utilities.Components.SmsPortal;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Utilities.Components.StudentUpgrade;
using Bunit;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Conversation;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.ExcelService;
using CYRODEX.Shared.Meeting;
using CYRODEX.Shared.Scoms;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

public class UtilitiesScreenTests : SignedInScreenTest
{
    /// <summary>
    /// One id per test run, shared by every test. The constructor grants the submenu under it and
    /// Open passes it to each screen, so the screen's SubMenuId matches the granted submenu.
    /// </summary>
    private static readonly Guid SubMenuId = Guid.NewGuid();

    /// <summary>
    /// Runs before each test, since xUnit makes a new instance per test. The static ScomsConfig is
    /// therefore set afresh every time, which also drops the Add action a notice test appends. The
    /// ??= keeps a palette that is already set.
    /// </summary>
    public UtilitiesScreenTests()
    {
        ScomsConfig.ColorPalette ??= new ColorPalette();
        ScomsConfig.OfficeId = 1;
        ScomsConfig.UserYear = 1;
        // Labels of meeting lengths mapped to their minutes.
        ScomsConfig.MeetingDurationList = new() { ["30 minutes"] = 30, ["1 hour"] = 60 };
        // The master data of the office comes from the API stand-in, as in the app.
        Services.AddScoped<MasterDataService>();
        // The interface resolves to the same scoped MasterDataService. A later registration can
        // therefore wrap it through GetRequiredService<MasterDataService>, as WithOffices and the
        // two-level override do.
        Services.AddScoped<IMasterDataService>(s => s.GetRequiredService<MasterDataService>());
        // Grants the tools menu of the utilities application one active submenu with all four
        // operation permissions. It also adds an Upgrade action bound to OpenUpgradeDialog, which
        // is the Upgrade button the upgrade tests click.
        ScomsConfig.OfficeApplicationsPermissions =
        [
            new OfficeApplicationsPermission
            {
                Application = new ApplicationDto { Url = "/utilities", Key = "utilities" },
                ApplicationMenus = [new DtoForMainMenus { Url = "/tools", Key = "tools", IsActive = true, ShowInNavMenu = true,
                    ApplicationSubMenus = [new DtoForSubMenus { SubMenuId = SubMenuId, IsActive = true,
                        Actions = [new DtoForActions { Title = "Upgrade", Function = "OpenUpgradeDialog" }],
                        OperationPermissions = [PermissionType.Read, PermissionType.Create, PermissionType.Update, PermissionType.Delete] }] }]
            }
        ];
    }

    /// <summary>
    /// Signs in as admin, then stores the login token, office 1, year 1 and the Main Campus school
    /// details for the screens opened afterwards.
    /// </summary>
    private async Task SignInAsAdminAsync()
    {
        await SignInAsync("admin", "Admin@123");
        Store("authToken", Login["Token"]!.GetValue<string>());
        Store("officeId", 1);
        Store("userYear", 1);
        Store("officeDetails", new DtoForOfficeDetail { OfficeId = 1, Name = "Main Campus", TypeId = AcademicOfficeType.School });
    }

    /// <summary>
    /// Passes the submenu id and URLs plus any extras, but only the ones the screen declares as
    /// [Parameter], because DynamicComponent throws on a parameter its component lacks. If a key in
    /// more repeats one of the three defaults, ToDictionary throws.
    /// </summary>
    private IRenderedComponent<DynamicComponent> Open(Type screen, Dictionary<string, object>? more = null) =>
        Render<DynamicComponent>(p => p.Add(x => x.Type, screen).Add(x => x.Parameters, new Dictionary<string, object>
            { ["SubMenuId"] = SubMenuId, ["ApplicationUrl"] = "utilities", ["MenuUrl"] = "tools" }
            .Concat(more ?? []).Where(kv => screen.GetProperty(kv.Key)?.IsDefined(typeof(ParameterAttribute), true) == true).ToDictionary()));

    /// <summary>
    /// Finds the ScomsButton by its Title and clicks the button inside it. Single fails unless
    /// exactly one button has that title.
    /// </summary>
    private static void Click<T>(IRenderedComponent<T> cut, string title) where T : class, IComponent =>
        cut.FindComponents<ScomsButton>().Single(b => b.Instance.Title == title).Find("button").Click();

    [Fact]
    public async Task AMeetingIsCreatedAndListed()
    {
        await SignInAsAdminAsync();
        AnswerLater = true;

        var screen = Open(typeof(MeetingComponent), new() { ["StaffId"] = 2, ["ShowActions"] = true, ["ShowMeetingActions"] = true });
        // The empty state must show before Create Meeting is clicked, so the meeting list has
        // loaded.
        screen.WaitForAssertion(() => Assert.Contains("No meeting available", screen.Markup));
        Click(screen, "Create Meeting");
        screen.WaitForAssertion(() => Assert.NotEmpty(screen.FindComponent<MeetingEntryDialogComponent>().FindAll("input")));
        var dialog = screen.FindComponent<MeetingEntryDialogComponent>();
        dialog.Find("input[placeholder='Enter your topic']").Input("Parents' day");
        // The dropdowns are driven through SelectedValueChanged inside InvokeAsync, which runs the
        // handler on the renderer's dispatcher. Class 1 is chosen first, and the wait on the
        // subject list confirms the lists that depend on it have loaded.
        var classes = dialog.FindComponent<ScomsDropdownList<short, DtoForStudentClasses>>();
        dialog.WaitForAssertion(() => Assert.NotEmpty(classes.Instance.DataSource!));
        await dialog.InvokeAsync(() => classes.Instance.SelectedValueChanged.InvokeAsync(1));
        dialog.WaitForAssertion(() => Assert.NotEmpty(dialog.FindComponent<ScomsDropdownList<short, DtoForSubject>>().Instance.DataSource!));
        await dialog.InvokeAsync(() => dialog.FindComponent<ScomsDropdownList<short, DtoForStudentSection>>().Instance.SelectedValueChanged.InvokeAsync(1));
        await dialog.InvokeAsync(() => dialog.FindComponent<ScomsDropdownList<short, DtoForSubject>>().Instance.SelectedValueChanged.InvokeAsync(1));
        // Save closes the dialog, and the new topic shows in the list in a p element with a title
        // attribute.
        dialog.FindAll("button").Single(b => b.TextContent.Trim() == "Save").Click();

        screen.WaitForAssertion(() => Assert.Empty(screen.FindComponents<MeetingEntryDialogComponent>()));
        screen.WaitForAssertion(() => Assert.Contains("Parents' day", screen.Find("p[title]").TextContent));
        Assert.Contains("Meeting submitted", Toasts.Successes);
        Assert.Empty(Toasts.Errors);

        // Deleted from its card: the confirmation names its button and closes once the meeting is gone.
        screen.Find("i.fa-trash").ParentElement!.Click();
        // The confirmation appears only after a render, so the Delete click is retried until the
        // button exists. Afterwards neither Delete nor its busy text Deleting... may remain.
        screen.WaitForAssertion(() => screen.FindAll("button").Single(b => b.TextContent.Trim() == "Delete").Click());
        screen.WaitForAssertion(() => Assert.Contains("No meeting available", screen.Markup));
        Assert.DoesNotContain(screen.FindAll("button"), b => b.TextContent.Trim() is "Delete" or "Deleting...");
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task AMeetingsSectionAndSubjectArePickedAgainWhenItsClassChanges()
    {
        await SignInAsAdminAsync();

        // The dialog is rendered on its own, without the meeting screen, and waits for its class
        // list before anything is picked.
        var dialog = Render<MeetingEntryDialogComponent>();
        var classes = dialog.FindComponent<ScomsDropdownList<short, DtoForStudentClasses>>();
        dialog.WaitForAssertion(() => Assert.NotEmpty(classes.Instance.DataSource!));
        dialog.Find("input[placeholder='Enter your topic']").Input("Parents' day");
        await dialog.InvokeAsync(() => classes.Instance.SelectedValueChanged.InvokeAsync(1));
        await dialog.InvokeAsync(() => dialog.FindComponent<ScomsDropdownList<short, DtoForStudentSection>>().Instance.SelectedValueChanged.InvokeAsync(1));
        await dialog.InvokeAsync(() => dialog.FindComponent<ScomsDropdownList<short, DtoForSubject>>().Instance.SelectedValueChanged.InvokeAsync(1));
        bool SaveDisabled() => dialog.FindAll("button").Single(b => b.TextContent.Trim() == "Save").HasAttribute("disabled");
        // With topic, class, section and subject all chosen, Save is enabled.
        dialog.WaitForAssertion(() => Assert.False(SaveDisabled()));

        // Section A and the subject belong to class One: Two needs its own.
        await dialog.InvokeAsync(() => classes.Instance.SelectedValueChanged.InvokeAsync(2));
        dialog.WaitForAssertion(() => Assert.True(SaveDisabled()));
    }

    [Fact]
    public async Task AnAdminEditingAMeetingIsOfferedTheSectionsOfItsClassAndAnUnreadMeetingShowsNoForm()
    {
        await SignInAsAdminAsync();
        // Meeting 9 does not exist, so loading it raises an error toast and the form's topic input
        // is never shown.
        var unread = Render<MeetingEntryDialogComponent>(p => p.Add(x => x.MeetingId, 9L));
        unread.WaitForAssertion(() => Assert.NotEmpty(Toasts.Errors));
        Assert.Empty(unread.FindAll("input[placeholder='Enter your topic']"));

        // A meeting for class 1, section 1 is posted straight to the API, and the dialog then
        // opens it as meeting 1.
        await Api.CreateClient().PostAsJsonAsync("communication/api/1/zoom/submitmeeting",
            new DtoForMeeting { Topic = "Parents' day", ClassId = 1, SectionId = 1, SubjectId = 1, StaffId = 2, StartTime = DateTime.UtcNow });
        var dialog = Render<MeetingEntryDialogComponent>(p => p.Add(x => x.MeetingId, 1L));
        // Only class 1's section A is offered.
        dialog.WaitForAssertion(() => Assert.Equal(["A"], dialog.FindComponent<ScomsDropdownList<short, DtoForStudentSection>>().Instance.DataSource!.Select(s => s.SectionName)));
    }

    [Fact]
    public async Task TheFeedOpensForStaffAndForParents()
    {
        await SignInAsAdminAsync();
        var staff = Open(typeof(FeedComponent));
        // Signed in as admin, the feed asks for staff 2's notifications with parentId 0. Signed in
        // as parent, it asks with parentId 1 and staffId 0.
        staff.WaitForAssertion(() => Assert.Contains("GET /general/api/1/notifications/usernotifications?parentId=0&staffId=2", Sent));

        await SignInAsync("parent", "Parent@123");
        var parent = Open(typeof(FeedComponent));
        parent.WaitForAssertion(() => Assert.Contains("GET /general/api/1/notifications/usernotifications?parentId=1&staffId=0", Sent));
        // The spinner must disappear, so the parent's request was answered.
        parent.WaitForAssertion(() => Assert.DoesNotContain("spinner", parent.Markup));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task AMessageIsSentInTheOpenConversation()
    {
        await SignInAsAdminAsync();
        JSInterop.Setup<int>("getScreenWidth").SetResult(1200);
        // A conversation of this staff member with a parent, as the server answers it.
        await Api.CreateClient().PostAsJsonAsync("communication/api/1/conversation/submitconversation", new CYRODEX.Shared.Conversation.DtoForConversation
        {
            ConversationId = 1, SenderId = 2, SenderType = UserType.Staff, ReceiverId = 1, ReceiverType = UserType.Parent, ReferenceId = 1,
            Name = "Pawan Parent", ReferenceName = "Sita Parent", LastMessageAt = DateTime.UtcNow, ConversationMessages = new() { Messages = [], TotalRows = 0 },
        });
        AnswerLater = true;

        var screen = Open(typeof(ConversationComponent), new() { ["StaffId"] = 2 });
        screen.WaitForAssertion(() => Assert.Contains("Sita Parent", screen.Markup));
        screen.Find("input[placeholder='Type your message...']").Input("Hello from school");
        // The send button is the primary ScomsButton with no Title.
        screen.FindComponents<ScomsButton>().Single(b => b.Instance.ButtonClass == "btn-primary" && b.Instance.Title is null).Find("button").Click();

        // The message must show in the chat box without Sending... or Not delivered. The request
        // goes to submitmessage, with the capital C the screen uses in that path.
        screen.WaitForAssertion(() => Assert.Contains("Hello from school", screen.Find("#chatbox").TextContent));
        screen.WaitForAssertion(() => Assert.DoesNotContain("Sending...", screen.Find("#chatbox").TextContent));
        Assert.DoesNotContain("Not delivered", screen.Markup);
        Assert.Contains("POST /communication/api/1/Conversation/submitmessage", Sent);
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task ScrollingToTheTopOfTheChatLoadsTheOlderMessages()
    {
        await SignInAsAdminAsync();
        JSInterop.Setup<int>("getScreenWidth").SetResult(1200);
        var http = Api.CreateClient();
        // Two messages one minute apart make Older note the earlier message of the conversation.
        await http.PostAsJsonAsync("communication/api/1/conversation/submitconversation",
            new DtoForConversation { ConversationId = 1, SenderId = 2, SenderType = UserType.Staff, ReceiverId = 1, ReceiverType = UserType.Parent, ReferenceId = 1 });
        foreach (var (content, minute) in new[] { ("Older note", 1), ("Newer note", 2) })
            await http.PostAsJsonAsync("communication/api/1/Conversation/submitmessage",
                new DtoForMessage { ConversationId = 1, Content = content, MsgSenderId = 2, MsgSenderType = UserType.Staff, SentAt = DateTime.UtcNow.AddMinutes(minute) });
        AnswerLater = true;

        // LimitMessageValue of 1 loads one message per request, so older messages arrive only when
        // the chat is scrolled to its top.
        var screen = Open(typeof(ConversationComponent), new() { ["StaffId"] = 2, ["LimitMessageValue"] = 1 });
        screen.WaitForAssertion(() => Assert.Contains("Older note", screen.Find("#chatbox").TextContent));
        var chat = screen.FindComponent<ConversationComponent>();
        // The script calls this when the chat box reaches its top: here before any conversation is clicked.
        await chat.InvokeAsync(chat.Instance.OnScrollToTopAsync);
        var list = screen.FindComponent<ScomsListViewComponent<DtoForConversation>>();
        // Opening the first conversation loads only its newest message, Newer note.
        await list.InvokeAsync(() => list.Instance.OnListItemClick.InvokeAsync(list.Instance.DataSource!.First()));
        Assert.DoesNotContain("Older note", screen.Find("#chatbox").TextContent);

        // Scrolling to the top of the opened conversation fetches the next older message and keeps
        // the newer one on screen.
        await chat.InvokeAsync(chat.Instance.OnScrollToTopAsync);
        screen.WaitForAssertion(() => Assert.Contains("Older note", screen.Find("#chatbox").TextContent));
        Assert.Contains("Newer note", screen.Find("#chatbox").TextContent);
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task TheSchoolsNoticesOfferStudentsParentsAndTeachersAndReachTheParentsOfAClassAndTheTeachers()
    {
        await SignInAsAdminAsync();
        // Two notices, one for parents and one for teachers, are posted to the API before the
        // screen opens.
        foreach (var (title, audience) in new[] { ("Sports day", Audience.Parent), ("Staff meeting", Audience.Teacher) })
            await Api.CreateClient().PostAsJsonAsync("general/api/1/notifications/submitnotice",
                new DtoForNotice { Title = title, Notice = "<p>Friday</p>", Audience = audience, ImageUrls = [], OfficeId = 1, YearId = 1 });
        AnswerLater = true;

        var screen = Open(typeof(NoticeComponent));
        // Clicks the parent of the given icon, its button, in the table row that names the notice,
        // retrying until that row has rendered.
        void ClickRow(string title, string icon) => screen.WaitForAssertion(() => screen.FindAll("tr").Single(r => r.TextContent.Contains(title)).QuerySelector(icon)!.ParentElement!.Click());
        // Publish counts every success toast so far, so the second notice must bring the count to
        // 2.
        void Publish(int published)
        {
            screen.WaitForAssertion(() => screen.FindAll("button").Single(b => b.TextContent.Trim() == "Publish").Click());
            screen.WaitForAssertion(() => Assert.Equal(published, Toasts.Successes.Count(t => t == "Notice published successfully")));
        }
        ClickRow("Sports day", "i.fa-edit");
        // The edit form's audience list starts with Student, Parent and Teacher.
        screen.WaitForAssertion(() => Assert.Equal(["Student", "Parent", "Teacher"], screen.FindComponent<ScomsDropdownList<Audience, string>>().Instance.DataSource!.Take(3)));

        // Publish offers the parents of the level's first class (One), Sita's, and the staff to teachers.
        ClickRow("Sports day", "i.fa-upload");
        screen.WaitForAssertion(() => Assert.Contains("Sita", screen.FindComponent<Allevik.Scoms.Shared.Components.Grid.ScomsGridView<DtoForParentWithStudent>>().Markup));
        Publish(1);
        ClickRow("Staff meeting", "i.fa-upload");
        // Publishing the teachers' notice shows the staff grid, which lists Tara.
        screen.WaitForAssertion(() => Assert.Contains("Tara", screen.FindComponent<Allevik.Scoms.Shared.Components.Grid.ScomsGridView<CYRODEX.Shared.HRM.DtoForEmployeeDashboard>>().Markup));
        Publish(2);

        var notifications = new CYRODEX.Client.Services.Notification.NotificationsClient(Api.CreateClient());
        // GetUserNotificationsAsync takes the parent id, then the staff id. Parent 1 gets Sports
        // day with ParentIds of [1], and staff 1 gets Staff meeting with 1 among its StaffIds.
        Assert.Equal([1], Assert.Single(await notifications.GetUserNotificationsAsync(1, 0), n => n.NotificationDetail == "Sports day").ParentIds);
        Assert.Contains(1, Assert.Single(await notifications.GetUserNotificationsAsync(0, 1), n => n.NotificationDetail == "Staff meeting").StaffIds);
        // Each reaches only those it names.
        Assert.DoesNotContain(await notifications.GetUserNotificationsAsync(1, 0), n => n.NotificationDetail == "Staff meeting");
        Assert.DoesNotContain(await notifications.GetUserNotificationsAsync(0, 1), n => n.NotificationDetail == "Sports day");
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task WithAllSectionsTickedANoticeStaysForEverySectionOfTheClassPickedNext()
    {
        await SignInAsAdminAsync();
        await Api.CreateClient().PostAsJsonAsync("general/api/1/notifications/submitnotice",
            new DtoForNotice { Title = "Sports day", Notice = "<p>Friday</p>", Audience = Audience.Parent, ImageUrls = [], OfficeId = 1, YearId = 1 });

        var screen = Open(typeof(NoticeComponent));
        screen.WaitForAssertion(() => screen.FindAll("tr").Single(r => r.TextContent.Contains("Sports day")).QuerySelector("i.fa-upload")!.ParentElement!.Click());
        // All Sections is ticked, then class 2 is chosen. The section must stay at 0, so the
        // parents request asks for classId 2 with sectionId 0.
        screen.WaitForAssertion(() => screen.FindComponents<ScomsCheckbox>().Single(c => c.Instance.Label == "All Sections").Find("input").Change(true));
        await screen.InvokeAsync(() => screen.FindComponent<ScomsDropdownList<short, DtoForStudentClasses>>().Instance.SelectedValueChanged.InvokeAsync(2));

        screen.WaitForAssertion(() => Assert.Contains("GET /scomsinfo/api/1/Parents/parentswithstudents?yearId=1&officeId=1&classId=2&sectionId=0", Sent));
        Assert.Equal(0, screen.FindComponent<ScomsDropdownList<short, DtoForStudentSection>>().Instance.SelectedValue);
    }

    /// <summary>
    /// Signs in, posts a parents' notice titled Sports day, opens it for editing and waits until
    /// the file input shows.
    /// </summary>
    private async Task<IRenderedComponent<DynamicComponent>> EditSportsDayAsync()
    {
        await SignInAsAdminAsync();
        await Api.CreateClient().PostAsJsonAsync("general/api/1/notifications/submitnotice",
            new DtoForNotice { Title = "Sports day", Notice = "<p>Friday</p>", Audience = Audience.Parent, ImageUrls = [], OfficeId = 1, YearId = 1 });
        var screen = Open(typeof(NoticeComponent));
        screen.WaitForAssertion(() => screen.FindAll("tr").Single(r => r.TextContent.Contains("Sports day")).QuerySelector("i.fa-edit")!.ParentElement!.Click());
        screen.WaitForAssertion(() => Assert.NotNull(screen.FindComponent<InputFile>()));
        return screen;
    }

    /// <summary>
    /// Reads the saved notice back from the API. Single fails if no Sports day notice exists or
    /// more than one does.
    /// </summary>
    private async Task<DtoForNotice> SavedSportsDayAsync() =>
        (await new CYRODEX.Client.Services.Notification.NoticeService(Api.CreateClient()).NoticesAsync()).Single(n => n.Title == "Sports day");

    [Fact]
    public async Task ANoticeIsCreatedAndUpdatedByAUserWithNoEmployeeInfo()
    {
        await SignInAsAdminAsync();
        StoreLoginWithNoEmployeeInfo();
        // The menu gets an Add action with its own button class, so WaitForElement can find the
        // add button. The constructor rebuilds the permissions, so this addition lasts only for
        // this test.
        ScomsConfig.OfficeApplicationsPermissions[0].ApplicationMenus[0].ApplicationSubMenus[0].Actions.Add(
            new DtoForActions { Title = "Add", Function = "OnAddBtnClicked", ButtonClass = "btn-add-notice" });
        var screen = Open(typeof(NoticeComponent));

        screen.WaitForElement("button.btn-add-notice").Click();
        screen.WaitForElement("textarea[placeholder='Title']").Input("Sports day");
        // Create, and later Update, are clicked only once enabled; each click is retried until the
        // button exists without a disabled attribute.
        screen.WaitForAssertion(() => screen.FindAll("button").Single(b => b.TextContent.Trim() == "Create" && !b.HasAttribute("disabled")).Click());
        screen.WaitForAssertion(() => Assert.Contains("Notice created successfully", Toasts.Successes));

        screen.WaitForAssertion(() => screen.FindAll("tr").Single(r => r.TextContent.Contains("Sports day")).QuerySelector("i.fa-edit")!.ParentElement!.Click());
        screen.WaitForAssertion(() => screen.FindAll("button").Single(b => b.TextContent.Trim() == "Update" && !b.HasAttribute("disabled")).Click());
        screen.WaitForAssertion(() => Assert.Contains("Notice updated successfully", Toasts.Successes));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task EveryFilePickedForANoticeIsSavedWithIt()
    {
        var screen = await EditSportsDayAsync();

        // Two images picked together must both be saved, in pick order, with stored URLs ending in
        // their file names.
        screen.FindComponent<InputFile>().UploadFiles(
            InputFileContent.CreateFromText("track", "track.png", contentType: "image/png"),
            InputFileContent.CreateFromText("field", "field.png", contentType: "image/png"));
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Update").Click();

        screen.WaitForAssertion(() => Assert.Contains("Notice updated successfully", Toasts.Successes));
        Assert.Equal(["track.png", "field.png"], (await SavedSportsDayAsync()).ImageUrls.Select(u => u.Split('/').Last()));
    }

    [Fact]
    public async Task AFilePickedAgainForANoticeReplacesTheOneBefore()
    {
        var screen = await EditSportsDayAsync();

        // In two separate picks the second replaces the first, so only field.png is saved.
        screen.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("track", "track.png", contentType: "image/png"));
        screen.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("field", "field.png", contentType: "image/png"));
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Update").Click();

        screen.WaitForAssertion(() => Assert.Contains("Notice updated successfully", Toasts.Successes));
        Assert.Equal(["field.png"], (await SavedSportsDayAsync()).ImageUrls.Select(u => u.Split('/').Last()));
    }

    [Fact]
    public async Task AFileTooLargeForANoticeIsRefusedWithAMessage()
    {
        var screen = await EditSportsDayAsync();

        // Six million zero bytes go over the upload limit, which raises an error toast naming the
        // maximum.
        screen.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(new byte[6_000_000], "poster.png", contentType: "image/png"));

        screen.WaitForAssertion(() => Assert.Contains(Toasts.Errors, e => e.Contains("exceeds the maximum")));
        // The notice itself is still saved.
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Update").Click();
        screen.WaitForAssertion(() => Assert.Contains("Notice updated successfully", Toasts.Successes));
    }

    [Fact]
    public async Task ANotificationOpenedIsReadForTheUserWhoOpenedIt()
    {
        var http = Api.CreateClient();
        // The notification is posted before anyone signs in. The client then sends the parent's
        // token as a Bearer header.
        await http.PostAsJsonAsync("general/api/1/notifications/submitnotification", new DtoForNotifications { NotificationDetail = "Sports day" });
        await SignInAsync("parent", "Parent@123");
        http.DefaultRequestHeaders.Authorization = new("Bearer", Login["Token"]!.GetValue<string>());
        var notifications = new CYRODEX.Client.Services.Notification.NotificationsClient(http);

        // Opening notification 1 as the parent marks it read for that user.
        await notifications.UpdateNotificationAsync(1);

        Assert.True(Assert.Single(await notifications.GetUserNotificationsAsync(1, 0)).IsViewd);
        // Counts are read, then unread: afterwards parent 1 has (1, 0).
        Assert.Equal((1, 0), (await notifications.UserReadNotifcationCountAsync(1, 0), await notifications.UserUnreadNotifcationCountAsync(1, 0)));
        // The staff have not opened it.
        Assert.Equal((0, 1), (await notifications.UserReadNotifcationCountAsync(0, 2), await notifications.UserUnreadNotifcationCountAsync(0, 2)));
    }

    [Fact]
    public async Task AnSmsToAllIsSentToTheParentsAndTheStaffAndListedOnThePortal()
    {
        await SignInAsAdminAsync();
        ScomsConfig.DevTenantId = Guid.NewGuid().ToString();
        // The SMS gateway is a RecordingStub. SendSmsAsync answers with a response carrying "1 SMS
        // sent", and every call is recorded for the checks below.
        var gateway = RecordingStub.Add<ISmsService>(Services);
        gateway.Results["SendSmsAsync"] = new SmsResponseDto { Message = "1 SMS sent" };
        AnswerLater = true;

        var sender = Open(typeof(SmsSenderComponent));
        sender.WaitForAssertion(() => Assert.NotEmpty(sender.FindAll("textarea")));
        sender.Find("textarea").Input("School opens at ten tomorrow");
        sender.FindComponents<ScomsButton>().Single(b => b.Instance.Title == "Send").Find("button").Click();

        sender.WaitForAssertion(() => Assert.Contains("1 SMS sent", Toasts.Successes));
        // Assert.Single fails unless exactly one SendSmsAsync call was made. Its first argument is
        // the list of numbers and its second the message.
        var (_, args) = Assert.Single(gateway.Calls, c => c.Name == "SendSmsAsync");
        // One number per parent of the year's students, then the office's staff.
        Assert.Equal(4, ((List<string>)args[0]!).Count);
        // Only the numbers after the first are checked by value.
        Assert.Equal(["9800000002", "9800000001", "9800000004"], ((List<string>)args[0]!).Skip(1));
        Assert.Equal("School opens at ten tomorrow", args[1]);
        Assert.Empty(Toasts.Errors);

        // The portal reads its report from the same recorded gateway, which now answers
        // GetSmsReportAsync with one row.
        gateway.Results["GetSmsReportAsync"] = new SmsReportDto { TotalPage = 1, Data = [new() { Receiver = "9800000003", Message = "School opens at ten tomorrow", Network = "NTC" }] };
        var portal = Open(typeof(SmsPortalComponent));
        portal.WaitForAssertion(() => Assert.Contains("9800000003", portal.Find("table").TextContent));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task WithTransportationOnlyTickedSelectAllSendsToTheParentsShownOnly()
    {
        await SignInAsAdminAsync();
        ScomsConfig.DevTenantId = Guid.NewGuid().ToString();
        // The parent client answers GetParentsWithStudentsAsync with one parent whose BusStopId is
        // 1 and one with no bus stop.
        RecordingStub.Add<CYRODEX.Client.Interface.Students.IParentClient>(Services).Results["GetParentsWithStudentsAsync"] =
            new List<DtoForParentWithStudent> { new() { FatherName = "Bus rider", FatherMobileNo = "9800000011", BusStopId = 1 }, new() { FatherName = "Walker", FatherMobileNo = "9800000012" } };
        var gateway = RecordingStub.Add<ISmsService>(Services);
        gateway.Results["SendSmsAsync"] = new SmsResponseDto { Message = "1 SMS sent" };

        var sender = Open(typeof(SmsSenderComponent));
        sender.WaitForAssertion(() => Assert.NotEmpty(sender.FindAll("textarea")));
        // Choosing Father as the audience lists the fathers, so Walker shows before the filter is
        // applied.
        await sender.InvokeAsync(() => sender.FindComponent<ScomsDropdownList<Audience, string>>().Instance.SelectedValueChanged.InvokeAsync(Audience.Father));
        sender.WaitForAssertion(() => Assert.Contains("Walker", sender.Markup));
        // Transportation Only hides the parent with no bus stop.
        sender.FindComponents<ScomsCheckbox>().Single(c => c.Instance.Label == "Transportation Only").Find("input").Change(true);
        sender.WaitForAssertion(() => Assert.DoesNotContain("Walker", sender.Markup));
        // The first checkbox in the grid selects all rows, yet only the rows still shown count, so
        // a single number is sent.
        sender.FindComponent<ScomsGridView<DtoForParentWithStudent>>().Find("input[type=checkbox]").Change(true);
        sender.Find("textarea").Input("The bus leaves at three");
        Click(sender, "Send");

        sender.WaitForAssertion(() => Assert.Contains("1 SMS sent", Toasts.Successes));
        Assert.Equal(["9800000011"], (List<string>)Assert.Single(gateway.Calls, c => c.Name == "SendSmsAsync").Args[0]!);
    }

    [Fact]
    public async Task AnImportedSmsTheGatewayRefusesIsReportedAndNotCalledSent()
    {
        await SignInAsAdminAsync();
        // The tenant is the organisation id taken from the login.
        ScomsConfig.DevTenantId = (string)Login["OrgnId"]!;
        // The gateway refuses with Error set and the message "No credit left".
        RecordingStub.Add<ISmsService>(Services).Results["SendSmsAsync"] = new SmsResponseDto { Error = true, Message = "No credit left" };
        // Whatever file is uploaded, the Excel reader returns one sheet with one row whose
        // PhoneNumber* and Message* cells hold a number and a message.
        var (excel, sheet) = UtilitiesComponentTests.Fake.Of<IExcelFileManager>();
        CellData Cell(string column, string data) => new() { Column = new() { ColumnName = column }, Data = data };
        sheet.Answer = (_, _) => new List<ExcelSheetData> { new() { Rows = [new() { Cells = [Cell("PhoneNumber*", "9800000001"), Cell("Message*", "Fees are due")] }] } };
        Services.AddSingleton(excel);

        var sender = Open(typeof(SmsSenderComponent));
        sender.WaitForAssertion(() => Click(sender, "Import SMS data from Excel"));
        sender.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("sheet", "sms.xlsx"));
        AngleSharp.Dom.IElement Import() => sender.FindAll("button").Single(b => b.TextContent.Trim() == "Import");
        // Import is enabled only once the sheet has been read.
        sender.WaitForAssertion(() => Assert.False(Import().HasAttribute("disabled")));
        Import().Click();

        // The gateway's message becomes an error toast, and no success toast claims the SMS went
        // out.
        sender.WaitForAssertion(() => Assert.Contains("No credit left", Toasts.Errors));
        Assert.DoesNotContain("SMS sent successfully.", Toasts.Successes);
    }

    [Fact]
    public async Task AfterAnUpgradeNoStudentStaysTickedForTheNext()
    {
        await SignInAsAdminAsync();

        var screen = Open(typeof(StudentUpgradeComponent));
        screen.WaitForAssertion(() => Assert.Contains("Sita", screen.Markup));
        // Ticks the first student row, opens the form and then closes it as the form does after an
        // upgrade the server accepted.
        screen.FindAll("td input[type=checkbox]")[0].Change(true);
        Click(screen, "Upgrade");
        var form = screen.FindComponent<StudentUpgradeFormComponent>();
        // As the form reports an upgrade the server took.
        await form.InvokeAsync(() => form.Instance.OnDialogClose.InvokeAsync(true));
        screen.WaitForAssertion(() => Assert.Empty(screen.FindComponents<StudentUpgradeFormComponent>()));

        // The ticks were cleared, so clicking Upgrade again gives the select-a-student error and
        // opens no form.
        Click(screen, "Upgrade");
        Assert.Contains("Please select at least one student to upgrade.", Toasts.Errors);
        Assert.Empty(screen.FindComponents<StudentUpgradeFormComponent>());
    }

    [Fact]
    public async Task AnUploadedTemplateImageLeavesTheStoredImagesUntilItsRowIsSaved()
    {
        Services.AddScoped<DynamicLayoutStateHandler>();
        var templates = RecordingStub.Add<CYRODEX.Client.Interface.General.ITemplateDesignClient>(Services);
        // One active image row, Logo, stored at /files/logo.png. Saving a detail answers
        // IsSuccess, and any other template call gets RecordingStub's empty default.
        templates.Results["GetTemplateDetailByMasterIdAsync"] = new List<CYRODEX.Shared.General.TemplateDetailDto>
            { new() { DetailId = 1, MasterId = 1, Type = (short)TemplateDataType.Image, DisplayName = "Logo", Caption = "logo", ImageUrl = "/files/logo.png", IsActive = true } };
        templates.Results["SubmitTemplateDetailAsync"] = new CYRODEX.Shared.Dtos.Response.Response { IsSuccess = true };
        var storage = RecordingStub.Add<CYRODEX.Client.Interface.General.IStorageClient>(Services);
        // Every upload answers with /files/new.png, and the storage calls are recorded so
        // RemoveFileAsync can be checked at the end.
        storage.Results["UploadFileAsync"] = new CYRODEX.Shared.Dtos.Response.Response { IsSuccess = true, MediaUrl = "/files/new.png" };
        var screen = Render<Allevik.Scoms.Utilities.Components.TemplateDesign.DetailTemplateDesignComponent>(p => p.Add(x => x.MasterId, (short)1).Add(x => x.PageSize, 10));
        await screen.InvokeAsync(() => screen.FindComponent<ScomsDropdownList<TemplateDataType, string>>().Instance.SelectedValueChanged.InvokeAsync(TemplateDataType.Image));
        void Upload() => screen.WaitForAssertion(() => screen.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("png", "new.png", contentType: "image/png")));

        // The logo's row gets a new image, and the panel is closed without saving it.
        screen.WaitForAssertion(() => screen.Find("i.fa-edit").ParentElement!.Click());
        Upload();
        // Each upload raises one success toast, so the toast count tells the two uploads apart.
        screen.WaitForAssertion(() => Assert.Single(Toasts.Successes));
        screen.Find("i.fa-close").ParentElement!.Click();
        // A new row gets an image and is saved.
        Click(screen, "Add Template Details");
        Upload();
        screen.WaitForAssertion(() => Assert.Equal(2, Toasts.Successes.Count));
        screen.FindAll("button").Single(b => b.TextContent.Trim() == "Add").Click();
        screen.WaitForAssertion(() => Assert.Contains("Detail Template saved successfully.", Toasts.Successes));

        // Neither the closed edit nor the saved new row removed a stored file.
        Assert.DoesNotContain(storage.Calls, c => c.Name == "RemoveFileAsync");
    }

    [Fact]
    public async Task TheUpgradeOfTheTickedStudentsIsSentAndTheFormCloses()
    {
        await SignInAsAdminAsync();
        // IMasterDataService is registered again, as WithOffices over the scoped
        // MasterDataService, and this later registration is the one resolved.
        Services.AddScoped(s => WithOffices.Over(s.GetRequiredService<MasterDataService>()));
        AnswerLater = true;

        var screen = Open(typeof(StudentUpgradeComponent));
        screen.WaitForAssertion(() => Assert.Contains("Sita", screen.Markup));
        screen.FindAll("td input[type=checkbox]")[0].Change(true);
        Click(screen, "Upgrade");
        // The form is captured inside the retried assertion, once it has rendered.
        IRenderedComponent<StudentUpgradeFormComponent> form = null!;
        screen.WaitForAssertion(() => form = screen.FindComponent<StudentUpgradeFormComponent>());
        // Level, class, shift section, group and year are picked in that order through each
        // dropdown's SelectedValueChanged. The test first waits for the level and section lists to
        // load.
        form.WaitForAssertion(() => Assert.NotEmpty(form.FindComponent<ScomsDropdownList<short, DtoForLevels>>().Instance.DataSource!));
        await form.InvokeAsync(() => form.FindComponent<ScomsDropdownList<short, DtoForLevels>>().Instance.SelectedValueChanged.InvokeAsync(1));
        await form.InvokeAsync(() => form.FindComponent<ScomsDropdownList<short, DtoForStudentClasses>>().Instance.SelectedValueChanged.InvokeAsync(1));
        var sections = form.FindComponent<ScomsDropdownList<DtoForShiftSection, DtoForShiftSection>>();
        form.WaitForAssertion(() => Assert.NotEmpty(sections.Instance.DataSource!));
        await form.InvokeAsync(() => sections.Instance.SelectedValueChanged.InvokeAsync(sections.Instance.DataSource!.First()));
        await form.InvokeAsync(() => form.FindComponent<ScomsDropdownList<short, DtoForGroupType>>().Instance.SelectedValueChanged.InvokeAsync(1));
        await form.InvokeAsync(() => form.FindComponent<ScomsDropdownList<short, DtoForYear>>().Instance.SelectedValueChanged.InvokeAsync(1));
        form.FindAll("button").Single(b => b.TextContent.Trim() == "Upgrade").Click();

        screen.WaitForAssertion(() => Assert.Empty(screen.FindComponents<StudentUpgradeFormComponent>()));
        // Upgrade on the form closes it and sends a PUT to upgradestudents.
        Assert.Contains("PUT /scomsinfo/api/1/StudentInfoes/upgradestudents", Sent);
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task TheUpgradeFormOffersTheOfficesAndTheLevelsOfTheChosenOffice()
    {
        await SignInAsAdminAsync();

        var screen = Open(typeof(StudentUpgradeComponent));
        screen.WaitForAssertion(() => Assert.Contains("Sita", screen.Markup));
        screen.FindAll("td input[type=checkbox]")[0].Change(true);
        Click(screen, "Upgrade");
        var form = screen.FindComponent<StudentUpgradeFormComponent>();

        form.WaitForAssertion(() => Assert.Equal(["Main Campus"], form.FindComponent<ScomsDropdownList<short, DtoForOfficeDetail>>().Instance.DataSource!.Select(o => o.Name)));
        Assert.Equal(["Primary"], form.FindComponent<ScomsDropdownList<short, DtoForLevels>>().Instance.DataSource!.Select(l => l.LevelName));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task TheExamHeadStillRefreshesItsHostWhenTheExamTypesFailedToLoad()
    {
        await SignInAsAdminAsync();
        // Every call on the exam type service fails with a connection error.
        var (examTypes, fake) = UtilitiesComponentTests.Fake.Of<CYRODEX.Client.Interface.Examination.IExamTypeService>();
        fake.Answer = (_, _) => Task.FromException<List<DtoForExamType>>(new HttpRequestException("No connection"));
        Services.AddSingleton(examTypes);
        var classes = new List<short>();

        // OnRefresh takes fourteen arguments; the second is the class id, which is recorded on
        // each call.
        var head = Render<Allevik.Scoms.Utilities.Components.Evalutaions.ExaminationHeadComponent>(p => p.Add(x => x.OnRefresh,
            (_, classId, _, _, _, _, _, _, _, _, _, _, _, _) => { classes.Add(classId); return Task.CompletedTask; }));
        // The button appears even though the exam types failed, and the only ScomsButton is the
        // one clicked as Refresh.
        head.WaitForAssertion(() => Assert.NotEmpty(head.FindComponents<ScomsButton>()));
        head.FindComponents<ScomsButton>().Single().Find("button").Click();

        // Once when loaded, once on Refresh: class One, with no exam type.
        Assert.Equal([1, 1], classes);
    }

    [Fact]
    public async Task TheExamHeadRefreshesItsHostWithTheExamTypeOfTheLevelPicked()
    {
        await SignInAsAdminAsync();
        var (examTypes, fake) = UtilitiesComponentTests.Fake.Of<CYRODEX.Client.Interface.Examination.IExamTypeService>();
        // Each level has its own exam types.
        fake.Answer = (_, args) => Task.FromResult((short)args[0]! == 1
            ? new List<DtoForExamType> { new() { ExamTypeId = 1, ExamType = "First Terminal", IsActive = true } }
            : new List<DtoForExamType> { new() { ExamTypeId = 3, ExamType = "Board Preparation", IsActive = true } });
        Services.AddSingleton(examTypes);
        // The school has a second level, Secondary.
        Services.AddScoped(s =>
        {
            // Wraps the real master data: GetLevelsAsync returns Primary and Secondary. Every
            // other method is forwarded by reflection to the scoped MasterDataService through the
            // interface's method.
            var (master, levels) = UtilitiesComponentTests.Fake.Of<IMasterDataService>();
            var inner = s.GetRequiredService<MasterDataService>();
            levels.Answer = (name, args) => name == nameof(IMasterDataService.GetLevelsAsync)
                ? Task.FromResult(new List<DtoForLevels> { new() { LevelId = 1, LevelName = "Primary", TypeId = AcademicOfficeType.School }, new() { LevelId = 2, LevelName = "Secondary", TypeId = AcademicOfficeType.School } })
                : typeof(IMasterDataService).GetMethod(name)!.Invoke(inner, args);
            return master;
        });
        var refreshes = new List<(short, string)>();

        // The fourth argument is the exam type id and the ninth is its name.
        var head = Render<Allevik.Scoms.Utilities.Components.Evalutaions.ExaminationHeadComponent>(p => p.Add(x => x.OnRefresh,
            (_, _, _, examTypeId, _, _, _, _, examTypeName, _, _, _, _, _) => { refreshes.Add((examTypeId, examTypeName)); return Task.CompletedTask; }));
        head.WaitForAssertion(() => Assert.NotEmpty(head.FindComponents<ScomsButton>()));
        await head.InvokeAsync(() => head.FindComponent<ScomsDropdownList<short, DtoForLevels>>().Instance.SelectedValueChanged.InvokeAsync(2));

        // Loaded on Primary's First Terminal, then refreshed on Secondary's own exam type.
        head.WaitForAssertion(() => Assert.Equal([(1, "First Terminal"), (3, "Board Preparation")], refreshes));
    }

    /// <summary>Opens GPS Devices over a server that lists GPS-1 (20 knots) and answers each save with <paramref name="submit"/>.</summary>
    private IRenderedComponent<DynamicComponent> OpenGpsDevices(Func<CYRODEX.Shared.GPS.GpsDeviceDto, CYRODEX.Shared.Dtos.Response.Response> submit)
    {
        // The GPS client answers by method name. The list and the single-device call both return a
        // fresh GPS-1 at 20 knots, and any other method is treated as the save, with its first
        // argument handed to submit.
        var (devices, fake) = UtilitiesComponentTests.Fake.Of<Allevik.Scoms.Shared.Interface.BusTracker.IGpsDeviceClient>();
        CYRODEX.Shared.GPS.GpsDeviceDto Device() => new() { Id = 1, DeviceId = "GPS-1", MaxSpeedLimit = 20 };
        fake.Answer = (name, args) => name switch
        {
            "GetGpsDevicesAsync" => Task.FromResult<IEnumerable<CYRODEX.Shared.GPS.GpsDeviceDto>?>([Device()]),
            "GetGpsDeviceAsync" => Task.FromResult<CYRODEX.Shared.GPS.GpsDeviceDto?>(Device()),
            _ => Task.FromResult(submit((CYRODEX.Shared.GPS.GpsDeviceDto)args[0]!)),
        };
        Services.AddSingleton(devices);
        return Open(typeof(Allevik.Scoms.Utilities.Components.GPS.GpsDeviceComponent));
    }

    [Fact]
    public async Task AGpsDeviceSavedAgainAfterARefusalKeepsTheSpeedLimitTyped()
    {
        await SignInAsAdminAsync();
        // The first save is refused and the second accepted; the refusal's Message must appear as
        // an error toast.
        var replies = new Queue<bool>([false, true]);
        var sent = new List<decimal>();
        var screen = OpenGpsDevices(device =>
        {
            sent.Add(device.MaxSpeedLimit);
            return new CYRODEX.Shared.Dtos.Response.Response { IsSuccess = replies.Dequeue(), Message = "Device busy" };
        });
        // Edit loads the device. Update is clicked again after the refusal toast, with the form
        // left as it was.
        screen.WaitForAssertion(() => screen.Find("i.fa-edit").ParentElement!.Click());
        AngleSharp.Dom.IElement Update() => screen.FindAll("button").Single(b => b.TextContent.Trim() == "Update");
        screen.WaitForAssertion(() => Update().Click());
        screen.WaitForAssertion(() => Assert.Contains("Device busy", Toasts.Errors));
        screen.WaitForAssertion(() => Update().Click());

        // 20 knots, shown as 37.04 km/h, are sent as 20 knots both times.
        screen.WaitForAssertion(() => Assert.Equal([20m, 20m], sent.Select(s => Math.Round(s, 2))));
    }

    [Fact]
    public async Task AGpsDeviceIsSavedByAUserWithNoEmployeeInfo()
    {
        await SignInAsAdminAsync();
        StoreLoginWithNoEmployeeInfo();
        // CreatedBy and UpdatedBy are recorded for each save; with no employee info, both must be
        // 0.
        var sent = new List<(int, int)>();
        var screen = OpenGpsDevices(device =>
        {
            sent.Add((device.CreatedBy, device.UpdatedBy));
            return new CYRODEX.Shared.Dtos.Response.Response { IsSuccess = true };
        });
        screen.WaitForAssertion(() => screen.Find("i.fa-edit").ParentElement!.Click());
        screen.WaitForAssertion(() => screen.FindAll("button").Single(b => b.TextContent.Trim() == "Update").Click());

        screen.WaitForAssertion(() => Assert.Contains("Device saved successfully", Toasts.Successes));
        Assert.Equal([(0, 0)], sent);
    }

    [Fact]
    public void TheCalendarSteppedIntoTheNextYearShowsThatYearsEvents()
    {
        // The calendar client answers with one event on the fifth of month 1 of whichever year is
        // asked for, named after that year.
        var (calendar, fake) = UtilitiesComponentTests.Fake.Of<CYRODEX.Client.Interface.General.IOfficeCalendarClient>();
        // The server answers the events of the year asked for.
        fake.Answer = (_, args) => Task.FromResult(new List<DtoForOfficeCalender> { new() { DateVS = $"{args[0]}/01/05", MonthId = 1, EventName = $"Fair of {args[0]}" } });
        Services.AddSingleton(calendar);

        // Starting on month 12 of 2083, the right arrow steps into month 1 of 2084. Only a fetch
        // for 2084 yields Fair of 2084.
        var cut = Render<Allevik.Scoms.Utilities.Components.Events.EventCalendarComponent>(p => p.Add(x => x.Year, 2083).Add(x => x.MonthId, 12));
        cut.WaitForAssertion(() => cut.FindAll("button").Single(b => b.InnerHtml.Contains("fa-arrow-right")).Click());

        cut.WaitForAssertion(() => Assert.Contains("Fair of 2084", cut.Markup));
    }

    [Fact]
    public void WithPastEventCreationDisabledAnEventCanBeAddedOnADayToComeButNotOnAPastOne()
    {
        var (calendar, fake) = UtilitiesComponentTests.Fake.Of<CYRODEX.Client.Interface.General.IOfficeCalendarClient>();
        fake.Answer = (_, _) => Task.FromResult(new List<DtoForOfficeCalender>());
        Services.AddSingleton(calendar);
        // Renders a fresh calendar on month 1 of the given year and clicks the parent of the first
        // h3 that reads 1; First is used because several may. It then types an event and reports
        // whether Add is disabled.
        bool AddDisabledOnTheFirstOf(int year)
        {
            var cut = Render<Allevik.Scoms.Utilities.Components.Events.EventCalendarComponent>(p => p.Add(x => x.Year, year).Add(x => x.MonthId, 1).Add(x => x.DisablePastEventCreation, true));
            cut.WaitForAssertion(() => cut.FindAll("h3").First(h => h.TextContent == "1").ParentElement!.Click());
            cut.WaitForAssertion(() => cut.Find("textarea").Input("School fair"));
            var add = cut.FindAll("button").Single(b => b.TextContent.Trim() == "Add");
            return add.HasAttribute("disabled");
        }

        // The test expects the first day of 2080 to count as past and that of 2099 as still to
        // come, so only the first is refused.
        Assert.True(AddDisabledOnTheFirstOf(2080));
        Assert.False(AddDisabledOnTheFirstOf(2099));
    }

    /// <summary>The master data of the API stand-in, with the office list (#28.5: the form asks for offices by a
    /// name that answers none).</summary>
    public class WithOffices : System.Reflection.DispatchProxy
    {
        /// <summary>
        /// DispatchProxy.Create builds the proxy without arguments, so the wrapped service is set
        /// on it afterwards through a cast.
        /// </summary>
        private IMasterDataService inner = default!;
        public static IMasterDataService Over(IMasterDataService inner)
        {
            var proxy = Create<IMasterDataService, WithOffices>();
            ((WithOffices)(object)proxy).inner = inner;
            return proxy;
        }
        /// <summary>
        /// GetOffices answers with Main Campus alone. Any other method runs on the wrapped service
        /// through the interface's MethodInfo, and its task is returned as it is.
        /// </summary>
        protected override object? Invoke(System.Reflection.MethodInfo? method, object?[]? args) =>
            method!.Name == nameof(IMasterDataService.GetOffices)
                ? Task.FromResult(new List<DtoForOfficeDetail> { new() { OfficeId = 1, Name = "Main Campus", TypeId = AcademicOfficeType.School } })
                : method.Invoke(inner, args);
    }
}
