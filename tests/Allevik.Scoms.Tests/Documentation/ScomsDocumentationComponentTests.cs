/*
 * Drives the documentation screen in bUnit against an in-memory document API. It checks which
 * chapter opens first, how the title filter finds nested chapters, that unpublished content stays
 * hidden, and that only the dev tenant may add chapters. The constructor wires a real
 * DocumentClient to the DocumentsApi handler and stands in for the screen's other services with
 * Recorder proxies, so no request leaves the process. Each test fills the handler's Chapters and
 * Contents first. It then calls RenderAs with an organisation id, which is set up as a local
 * storage answer before the screen renders.
 */
using System.Net;
using System.Net.Http.Json;
using System.Reflection;
using System.Text.Json;
using Allevik.Scoms.Documentation.Components;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services.Documentation;
using Bunit;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Documentation;
using CYRODEX.UI.Components.Extensions;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using IDocumentClient = Allevik.Scoms.Shared.Interface.Documentation.IDocumentClient;

namespace Allevik.Scoms.Tests;

public class ScomsDocumentationComponentTests : BunitContext
{
    /// <summary>
    /// A DispatchProxy that can stand in for any interface. Each call is logged as the method name,
    /// followed by ": " and the first argument when that argument is a string, and every call
    /// returns null. For example, ShowSuccess("Chapter saved") is logged as "ShowSuccess: Chapter
    /// saved", which is the entry the add-chapter test looks for.
    /// </summary>
    public class Recorder : DispatchProxy
    {
        public List<string> Calls { get; } = [];

        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            Calls.Add(method!.Name + (args?.FirstOrDefault() is string text ? ": " + text : ""));
            return null;
        }
    }

    /// <summary>
    /// Fake HTTP endpoint behind DocumentClient, matched on the end of the request path. Posted
    /// chapters are stored, the chapter list returns everything stored, and content is served by
    /// the chapterId query value. Any other request, including a content request for a chapter with
    /// no entry, gets 404 Not Found.
    /// </summary>
    private class DocumentsApi : HttpMessageHandler
    {
        public List<DocumentChapterDto> Chapters { get; } = [];
        public Dictionary<Guid, DocumentContentDto> Contents { get; } = [];
        /// <summary>
        /// Chapters received by POST, kept apart from Chapters so a test can assert exactly what
        /// the screen sent, without the seeded entries.
        /// </summary>
        public List<DocumentChapterDto> Posted { get; } = [];

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var path = request.RequestUri!.AbsolutePath;
            var query = System.Web.HttpUtility.ParseQueryString(request.RequestUri.Query);
            // Only a POST to the single-chapter path saves. The body is read as a
            // DocumentChapterDto and added to both lists, so the next chapter-list request
            // includes it. The reply's Message is what reaches the success toast.
            if (request.Method == HttpMethod.Post && path.EndsWith("DocumentChapters/chapter"))
            {
                var chapter = (await request.Content!.ReadFromJsonAsync<DocumentChapterDto>(cancellationToken))!;
                Posted.Add(chapter);
                Chapters.Add(chapter);
                return new HttpResponseMessage(HttpStatusCode.OK) { Content = JsonContent.Create(new { IsSuccess = true, Message = "Chapter saved" }) };
            }
            if (path.EndsWith("DocumentChapters/chapters"))
            {
                return new HttpResponseMessage(HttpStatusCode.OK) { Content = JsonContent.Create(Chapters) };
            }
            // Guid.Parse reads the chapterId query value and throws if it is missing or malformed.
            // A known id returns its stored content whether or not it is published, so hiding
            // drafts is left to the screen.
            if (path.EndsWith("DocumentContent/content") && Contents.TryGetValue(Guid.Parse(query["chapterId"]!), out var content))
            {
                return new HttpResponseMessage(HttpStatusCode.OK) { Content = JsonContent.Create(content) };
            }
            return new HttpResponseMessage(HttpStatusCode.NotFound);
        }
    }

    /// <summary>
    /// Fixed tenant id written into ScomsConfig.DevTenantId. Rendering with it makes the
    /// add-chapter control appear in the second test, while a fresh Guid leaves it hidden in the
    /// first.
    /// </summary>
    private static readonly Guid DevTenant = Guid.Parse("7d1f5a53-62c8-4f0e-9d8f-2b0a1e4c9a10");
    private readonly DocumentsApi _api = new();
    /// <summary>
    /// The same proxy instance is registered and kept here, so the test can cast it back to
    /// Recorder later and read the toasts the screen raised.
    /// </summary>
    private readonly IToastService _toast = DispatchProxy.Create<IToastService, Recorder>();

    public ScomsDocumentationComponentTests()
    {
        // ScomsConfig is static, so these settings are shared by every test in the process;
        // ColorPalette is only created when nothing has set it yet.
        ScomsConfig.DevTenantId = DevTenant.ToString();
        ScomsConfig.ColorPalette ??= new ColorPalette();
        Services.AddNEAPESUI();
        Services.AddBlazoredLocalStorage();
        Services.AddSingleton(_toast);
        // The real DocumentClient over an HttpClient whose handler is _api. The base address only
        // gives relative paths a host; every request ends in SendAsync above.
        Services.AddSingleton<IDocumentClient>(new DocumentClient(new HttpClient(_api) { BaseAddress = new Uri("http://localhost/") }));
        Services.AddSingleton(DispatchProxy.Create<IMasterDataService, Recorder>());
        Services.AddSingleton(DispatchProxy.Create<ISubjectService, Recorder>());
        Services.AddSingleton(DispatchProxy.Create<IStorageClient, Recorder>());
        // Loose mode answers JS calls that no Setup matches with default values instead of failing
        // the render.
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    private IRenderedComponent<ScomsDocumentationComponent> RenderAs(Guid tenant)
    {
        // Serialises an auth response carrying only OrgnId and returns it for
        // localStorage.getItem("orgnInfo"). It is set up before Render so the answer is in place
        // when the screen starts.
        JSInterop.Setup<string>("localStorage.getItem", "orgnInfo").SetResult(JsonSerializer.Serialize(new DtosForOrgnAuthResponse { OrgnId = tenant }));
        return Render<ScomsDocumentationComponent>();
    }

    [Fact]
    public void OpensTheFirstChapterFindsNestedChaptersAndHidesDrafts()
    {
        // Rules holds one nested chapter, Exam rules, so the filter below must search children and
        // not only top-level entries. Only Rules has published content; the content for Fees is a
        // draft.
        var rules = new DocumentChapterDto { Id = Guid.NewGuid(), ChapterName = "Rules", Chapter = [new DocumentChapterDto { Id = Guid.NewGuid(), ChapterName = "Exam rules" }] };
        var fees = new DocumentChapterDto { Id = Guid.NewGuid(), ChapterName = "Fees" };
        _api.Chapters.AddRange([rules, fees]);
        _api.Contents[rules.Id] = new DocumentContentDto { ChapterId = rules.Id, Id = Guid.NewGuid(), Title = "Welcome", Content = "<b>Be on time</b>", IsPublish = true, Authors = [] };
        _api.Contents[fees.Id] = new DocumentContentDto { ChapterId = fees.Id, Id = Guid.NewGuid(), Title = "Fees", Content = "<b>Unfinished</b>", IsPublish = false, Authors = [] };

        // A fresh Guid is not the dev tenant, so no add control is drawn.
        var cut = RenderAs(Guid.NewGuid());

        cut.WaitForAssertion(() => Assert.Contains("Be on time", cut.Markup));
        // The first chapter is opened on load, and its id is written into the address as the
        // chapterId query value.
        Assert.Contains($"chapterId={rules.Id}", Services.GetRequiredService<NavigationManager>().Uri);
        Assert.Empty(cut.FindAll("i.fa-plus"));

        // Typing RULES in capitals still yields Rules and its child Exam rules, in that order. So
        // matching ignores case and lists a parent before its nested chapters.
        cut.Find("input[placeholder='Filter by title...']").Input("RULES");
        var results = cut.FindAll(".position-absolute li");
        Assert.Equal(new[] { "Rules", "Exam rules" }, results.Select(li => li.TextContent.Trim()));
        results[1].Click();
        // Picking a result closes the dropdown and marks that chapter as the selected list item.
        Assert.Empty(cut.FindAll(".position-absolute li"));
        Assert.Equal("Exam rules", cut.Find("li.selected").TextContent.Trim());

        cut.FindAll("p").First(p => p.TextContent == "Fees").Click();
        // Fees has content, but it is unpublished, so the screen shows the empty-chapter text and
        // never the draft's body.
        cut.WaitForAssertion(() => Assert.Contains("No content created for chapter Fees", cut.Markup));
        Assert.DoesNotContain("Unfinished", cut.Markup);
    }

    [Fact]
    public void AddChapterNeedsATitleAndSavesItForTheDevTenant()
    {
        var cut = RenderAs(DevTenant);
        // No chapters are seeded, so the screen reports that none are available; the plus icon is
        // present because the tenant is the dev tenant.
        cut.WaitForAssertion(() => Assert.Contains("No chapter available", cut.Markup));

        cut.Find("i.fa-plus").ParentElement!.Click();
        Assert.Contains("Add Chapter", cut.Find(".scoms_dialog_parent h6").TextContent);
        var add = cut.FindAll(".scoms_dialog_parent .card-footer button").First(b => b.TextContent == "Add");
        // Add stays disabled while the Chapter field is empty.
        Assert.True(add.HasAttribute("disabled"));

        cut.Find(".scoms_dialog_parent input[placeholder='Chapter']").Input("Exams");
        // The Add button is looked up again after typing, because the input event re-renders the
        // dialog and changes the button's disabled state.
        cut.FindAll(".scoms_dialog_parent .card-footer button").First(b => b.TextContent == "Add").Click();

        cut.WaitForAssertion(() => Assert.Contains("Exams", cut.Find(".chapter_card").TextContent));
        Assert.Equal("Exams", Assert.Single(_api.Posted).ChapterName);
        // With no chapter to nest under, the posted chapter carries Guid.Empty as its
        // ParentChapterId.
        Assert.Equal(Guid.Empty, _api.Posted[0].ParentChapterId);
        // The toast proxy is cast through object to Recorder, the class DispatchProxy built it
        // from, to read its logged calls.
        Assert.Contains("ShowSuccess: Chapter saved", ((Recorder)(object)_toast).Calls);
    }
}
