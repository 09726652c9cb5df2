/*
 * Runs a documentation page: a chapter tree with search, a pane showing the selected chapter's
 * HTML content, and dialogs that add, edit and delete chapters and content through
 * IDocumentClient. Startup reads organization and office data from local storage. In LMS mode it
 * also picks a class and its subjects. RefreshChaptersAsync then loads the tree and selects a
 * chapter, and OnChapterSelectedAsync writes that chapter into the chapterId query string and
 * loads Content. Dialog handlers share fields such as ChapterForSubmit, ContentForEntry and the
 * Existing* snapshots, so each Open* method must run before its matching Submit* method.
 */
using System.Net;
using System.Text.Json;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components.Rendering;
using Blazored.LocalStorage;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Documentation;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Dtos.Storage;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.ListView;
using Allevik.Scoms.Shared.Components.MediaLibrary;
using Allevik.Scoms.Shared.Components.Persona;
using Allevik.Scoms.Shared.Components.RichEditor;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Components.TreeView;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface.Documentation;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Dtos.Auth;
using Allevik.Scoms.Shared.Components.Button;
using Microsoft.AspNetCore.Components;
using Allevik.Scoms.Shared.Enums;
using System.Web;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using IDocumentClient = Allevik.Scoms.Shared.Interface.Documentation.IDocumentClient;

namespace Allevik.Scoms.Documentation.Components;

public partial class ScomsDocumentationComponent
{
    /// <summary>
    /// Used to read and rewrite the chapterId query parameter, which keeps the selected chapter
    /// across reloads.
    /// </summary>
    [Inject]
    public NavigationManager NavigationManager { get; set; }

    [Inject]
    public IMasterDataService MasterDataService { get; set; }

    [Inject]
    public ISubjectService SubjectService { get; set; }

    [Inject]
    public IJSRuntime JsRuntime { get; set; }

    [Inject]
    public IStorageClient StorageClient { get; set; }

    [Inject]
    public IDocumentClient DocumentClient { get; set; }

    [Inject]
    public ILocalStorageService LocalStorageService { get; set; }

    [Inject]
    public IToastService ToastService { get; set; }

    /// <summary>
    /// In LMS mode outside the profile view, OnInitializedAsync replaces this with the first class
    /// matching the office type and level. A value above zero together with IsLms switches chapter
    /// loading to the per-class query.
    /// </summary>
    [Parameter]
    public int ClassId { get; set; }

    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter]
    public string ApplicationUrl { get; set; }

    [Parameter]
    public string MenuUrl { get; set; }

    [Parameter]
    public bool IsLms { get; set; }

    /// <summary>
    /// Outside LMS mode, OnInitializedAsync keeps this true only when the stored organization id
    /// equals ScomsConfig.DevTenantId; in LMS mode the value passed in stands.
    /// </summary>
    [Parameter]
    public bool EnableEditingMode { get; set; } = true;

    [Parameter]
    public string ContentMaxHeight { get; set; } = "300px";

    [Parameter]
    public string ChapterMaxHeight { get; set; } = "300px";

    [Parameter]
    public bool ContentDialogAsPanel { get; set; } = true;
    /// <summary>
    /// When true, startup skips the class lookup and RefreshChaptersAsync selects no chapter.
    /// Selecting a chapter then opens the content dialog instead of changing the URL.
    /// </summary>
    [Parameter]
    public bool ForProfile { get; set; }

    /// <summary>
    /// Chapter whose content is shown. Content deletion and the reload after a content save both
    /// use its Id.
    /// </summary>
    public DocumentChapterDto SelectedChapter { get; set; }

    public ScomsRichEditor RichEditorRef { get; set; }

    public bool ShowAuthorsDialog { get; set; } = false;

    public ScomsTreeView<DocumentChapterDto> ChapterTreeViewRef { get; set; }

    public bool ShowSearchResultPanel { get; set; } = false;

    /// <summary>
    /// Flat list of search matches from every level of the tree, cleared and refilled on each
    /// search.
    /// </summary>
    public List<DocumentChapterDto> FilteredChapters { get; set; } = [];

    public List<DocumentChapterDto> ExpandedChapters { get; set; } = [];

    public bool ShowSpinner { get; set; }

    public List<DocumentChapterDto> Chapters { get; set; }

    /// <summary>
    /// Shared target of the add, edit and delete chapter flows. Whichever Open method ran last
    /// decides what SubmitChapterEntryAsync or SubmitChapterDeleteConfirmationAsync acts on.
    /// </summary>
    public DocumentChapterDto ChapterForSubmit { get; set; }

    public bool ShowChapterEntryDialog { get; set; }

    public bool DisableChapterEntryDialogPrimaryBtn { get; set; } = false;

    public string ChapterEntryDialogPrimaryBtnText { get; set; }

    public string ChapterEntryDialogTitle { get; set; }

    public bool ShowContentSpinner { get; set; }

    public DocumentContentDto Content { get; set; }

    /// <summary>
    /// Content edited in the entry dialog. An Id of Guid.Empty marks it as new, so the submit
    /// creates it rather than updating it.
    /// </summary>
    public DocumentContentDto ContentForEntry { get; set; }

    public DtosForOrgnAuthResponse AuthResponse { get; set; }

    public bool ShowContentEntryDialog { get; set; }

    public bool DisableContentEntryDialogPrimaryBtn { get; set; }

    public string ContentEntryDialogPrimaryBtnText { get; set; }

    public string ContentEntryDialogTitle { get; set; }

    public bool ShowChapterDeleteConfirmationDialog { get; set; }

    public bool DisableChapterDeleteConfirmationPrimaryBtn { get; set; } = false;

    public bool ShowContentDeleteConfirmationDialog { get; set; }

    public bool DisableContentDeleteConfirmationPrimaryBtn { get; set; } = false;

    public string ChapterDeleteConfirmationPrimaryBtnText { get; set; }

    public string ContentDeleteConfirmationPrimaryBtnText { get; set; }

    public string ChapterTitleForEntry { get; set; } = null!;

    /// <summary>
    /// Title, order and class are snapshotted when the chapter dialog opens.
    /// DisableChapterSubmitBtn compares against these snapshots to detect unchanged input.
    /// </summary>
    public string ExistingChapterTitleForEntry { get; set; }

    public string ContentTitleForEntry { get; set; } = null!;

    public bool ShowMediaLibrary { get; set; }

    public bool ShowMediaLibrarySpinner { get; set; }

    public List<DtoForFilesWithMetadata> MediaList { get; set; } = null!;

    public ScomsMediaLibrary MediaLibrary { get; set; } = null!;

    public string DocContent { get; set; }

    public bool ShowHtmlViewerDialog { get; set; } = false;

    public int ExistingOrderNo { get; set; }

    public int ExistingClassId { get; set; }

    public List<DtoForStudentClasses> Classes { get; set; }

    public DtoForOfficeDetail OfficeDetail { get; set; }
    public bool ShowContentDialog { get; set; }
    /// <summary>
    /// Editor selection captured when the media library opens. When it is null, inserted media is
    /// appended to the end of the HTML instead.
    /// </summary>
    public object CurrentCursor { get; set; }

    public List<DtoForSubject> Subjects { get; set; }

    /// <summary>
    /// Raw chapterId value read from the query string by RefreshChaptersAsync.
    /// </summary>
    public string ChapterId { get; set; }

    /// <summary>
    /// Loads session data and the chapter tree, retrying the whole sequence once after an
    /// HttpRequestException. A second such failure is passed to HandleException and ends the loop.
    /// Any other exception is shown as a toast with no retry.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Set after the first HTTP failure so the loop runs at most twice. retry is cleared at the
        // start of every pass, so only the HTTP catch can request another pass.
        var hasUnauthorizedRetry = false;
        bool retry;
        do
        {
            retry = false;
            try
            {
                ShowSpinner = true;
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(continueOnCapturedContext: false);
                OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(continueOnCapturedContext: false);

                if (!ForProfile && IsLms)
                {
                    var classes = await MasterDataService.GetClassesAsync().ConfigureAwait(continueOnCapturedContext: false);

                    var levels = await MasterDataService.GetLevelsAsync().ConfigureAwait(continueOnCapturedContext: false);
                    // Chooses the level whose TypeId matches the office type. If none matches,
                    // levelId stays null and no class passes the filter below.
                    var levelId = levels?.FirstOrDefault(x => x.TypeId == OfficeDetail.TypeId)?.LevelId;

                    Classes = classes.Where(x => x.TypeId == (int)OfficeDetail.TypeId && x.LevelId == levelId).ToList();


                    // Casting the nullable ClassId throws when no class matched. The general catch
                    // then shows that message, and the chapters are not loaded.
                    ClassId = (int)(Classes?.FirstOrDefault()?.ClassId);

                    // Subjects are fetched for the level of the chosen class, cast to short for
                    // SubjectsAsync.
                    Subjects = await SubjectService.SubjectsAsync((short)(Classes?.FirstOrDefault(x => x.ClassId == ClassId)?.LevelId)).ConfigureAwait(continueOnCapturedContext: false);
                }

                if (EnableEditingMode && !IsLms)
                {
                    EnableEditingMode = AuthResponse?.OrgnId == Guid.Parse(ScomsConfig.DevTenantId);
                }

                // Runs after the class choice so the per-class query sees the ClassId set above.
                await RefreshChaptersAsync().ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (HttpRequestException ex)
            {
                if (hasUnauthorizedRetry)
                {
                    HandleException.HttpRequestException(ex, ToastService);
                    // break leaves the do-while; the finally block still clears the spinner first.
                    break;
                }
                retry = true;
                hasUnauthorizedRetry = true;
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowSpinner = false;
            }
        }
        while (retry);
    }

    /// <summary>
    /// Reloads the tree for the current mode and class. Unless ForProfile is set, it then selects
    /// either the chapter named by the chapterId query parameter or the first top-level chapter.
    /// </summary>
    private async Task RefreshChaptersAsync()
    {
        try
        {
            ShowSpinner = true;

            Chapters = ClassId > 0 && IsLms ? await DocumentClient.GetDocumentChaptersByClassAsync(ClassId, IsLms).ConfigureAwait(continueOnCapturedContext: false)
                    : await DocumentClient.GetDocumentChaptersAsync(IsLms).ConfigureAwait(continueOnCapturedContext: false);

            if (Chapters?.Any() == true && !ForProfile)
            {
                var uriParts = new Uri(NavigationManager.Uri);
                var queryParams = HttpUtility.ParseQueryString(uriParts.Query);

                ChapterId = queryParams["chapterId"];

                if (!string.IsNullOrWhiteSpace(ChapterId))
                {
                    // The chapter named in the URL is fetched from the server by id rather than
                    // searched for in Chapters. A null result leaves the previous selection and
                    // content unchanged.
                    var chapter = await DocumentClient.GetChapterAsync(ChapterId, false).ConfigureAwait(continueOnCapturedContext: false);
                    if (chapter != null)
                    {
                        await OnChapterSelectedAsync(chapter).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
                else
                {
                    // With no chapterId in the URL, the first top-level chapter is selected.
                    // Through OnChapterSelectedAsync this also writes its id into the URL.
                    await OnChapterSelectedAsync(Chapters.FirstOrDefault()).ConfigureAwait(continueOnCapturedContext: false);
                }
            }
        }
        catch (HttpRequestException exception)
        {
            HandleException.HttpRequestException(exception, ToastService);
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
        }
        finally
        {
            ShowSpinner = false;
        }
    }

    /// <summary>
    /// Makes the chapter current, records it in the URL and loads its content. NoContent and
    /// NotFound responses mean the chapter has no content and quietly set Content to null; other
    /// HTTP errors go through HandleException.
    /// </summary>
    private async Task OnChapterSelectedAsync(DocumentChapterDto selectedChapter)
    {
        SelectedChapter = selectedChapter;

        ShowContentDialog = ForProfile;

        try
        {
            ShowContentSpinner = true;

            if (!ForProfile)
            {
                var uriParts = new Uri(NavigationManager.Uri);
                var queryParams = HttpUtility.ParseQueryString(uriParts.Query);

                // Set replaces any existing chapterId and keeps other parameters. For example,
                // /docs?tab=2 becomes /docs?tab=2&chapterId=<id>, so a reload reselects the same
                // chapter.
                queryParams.Set("chapterId", selectedChapter.Id.ToString());
                NavigationManager.NavigateTo($"{uriParts.AbsolutePath}?{queryParams}");
            }

            Content = await DocumentClient.GetDocumentContentAsync(selectedChapter.Id, IsLms).ConfigureAwait(continueOnCapturedContext: false);
        }
        catch (HttpRequestException exception)
        {
            if (exception.StatusCode == HttpStatusCode.NoContent || exception.StatusCode == HttpStatusCode.NotFound)
            {
                Content = null;
            }
            else
            {
                HandleException.HttpRequestException(exception, ToastService);
            }
        }
        catch (Exception exception)
        {
            Content = null;
            ToastService.ShowError(exception.Message);
        }
        finally
        {
            ShowContentSpinner = false;
        }
    }

    /// <summary>
    /// Prepares the content dialog. The loaded Content is used when present; otherwise a new record
    /// tied to SelectedChapter with an empty Id is built. Button text and title follow from that
    /// Id: empty gives Add, anything else gives Update.
    /// </summary>
    private void OpenContentEntryDialog()
    {
        ShowContentEntryDialog = true;

        if (Content != null)
        {
            ContentForEntry = Content;
        }
        else
        {
            ContentForEntry = new DocumentContentDto
            {
                ChapterId = SelectedChapter.Id,
                Id = Guid.Empty
            };
        }

        DisableContentEntryDialogPrimaryBtn = false;

        ContentEntryDialogPrimaryBtnText = (ContentForEntry?.Id ?? Guid.Empty) == Guid.Empty ? "Add" : "Update";

        ContentEntryDialogTitle = (ContentForEntry?.Id ?? Guid.Empty) == Guid.Empty ? "Add Content" : "Update Content";

        // The title is held in a separate field and written back into ContentForEntry only on
        // submit.
        ContentTitleForEntry = ContentForEntry.Title;
    }

    private void OpenAuthorsDialog()
    {
        ShowAuthorsDialog = true;
        // InvokeAsync schedules the re-render on the renderer's context, so the dialog appears
        // even when the call comes from outside a UI event.
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// status false means the dialog was dismissed. On confirm, the editor HTML, audit stamps,
    /// author list and title are written into ContentForEntry. It is then created or updated
    /// according to its Id, and the content is reloaded on success.
    /// </summary>
    private async Task SubmitContentEntryDialog(bool status)
    {
        if (!status)
        {
            ShowContentEntryDialog = false;
            return;
        }

        try
        {
            DisableContentEntryDialogPrimaryBtn = true;

            ContentEntryDialogPrimaryBtnText = "Processing...";

            // Reading HTML at submit time requires RichEditorRef to be attached, so the editor
            // must be rendered.
            ContentForEntry.Content = await RichEditorRef.GetHTML().ConfigureAwait(continueOnCapturedContext: false);

            ContentForEntry.ModifiedDate = DateTime.UtcNow;

            ContentForEntry.ModifiedByUserId = AuthResponse?.UserId;

            // Creation fields and the owner name are set only for new records, so an update keeps
            // the original creator.
            if (ContentForEntry.Id == Guid.Empty)
            {
                ContentForEntry.CreatedDate = DateTime.UtcNow;

                ContentForEntry.CreatedByUserId = AuthResponse?.UserId;

                ContentForEntry.ContentOwner = AuthResponse?.EmployeeInfo?.DisplayName;
            }

            // The author list is replaced, not appended to. After any save it holds only the
            // current user, stamped with the current UTC time.
            ContentForEntry.Authors =
            [
                new DocumentAuthorDto
                {
                    UserId = AuthResponse?.UserId,
                    FirstName = AuthResponse?.FirstName,
                    LastName = AuthResponse?.LastName,
                    LastUpdatedDateTime = DateTime.UtcNow
                }
            ];

            ContentForEntry.Title = ContentTitleForEntry;

            ContentForEntry.IsLms = IsLms;

            var response = ContentForEntry.Id == Guid.Empty ? await DocumentClient.CreateDocumentContentAsync(ContentForEntry).ConfigureAwait(continueOnCapturedContext: false) :
                 await DocumentClient.UpdateDocumentContentAsync(ContentForEntry).ConfigureAwait(continueOnCapturedContext: false);

            // On failure the dialog stays open with the entered data. The return still runs the
            // finally block, which re-enables the button.
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }

            ToastService.ShowSuccess("Content saved successfully");

            ShowContentEntryDialog = false;

            // Reselecting the chapter refetches the content, so Content reflects what the server
            // stored.
            await OnChapterSelectedAsync(SelectedChapter).ConfigureAwait(continueOnCapturedContext: false);
        }
        catch (HttpRequestException exception)
        {
            HandleException.HttpRequestException(exception, ToastService);
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
        }
        finally
        {
            DisableContentEntryDialogPrimaryBtn = false;
            // Button text comes from the reloaded Content, so after a first successful Add it
            // reads Update.
            ContentEntryDialogPrimaryBtnText = (Content?.Id ?? Guid.Empty) == Guid.Empty ? "Add" : "Update";
        }
    }

    /// <summary>
    /// Fills FilteredChapters with every chapter, at any depth, whose name contains the search
    /// text, ignoring case, and shows the results panel. For example, searching "intro" over Intro
    /// &gt; Introduction Details lists both, parent first.
    /// </summary>
    private void OnSearchTreeViewDataSource(string searchValue)
    {
        ShowSearchResultPanel = true;

        FilteredChapters?.Clear();

        foreach (var chapter in Chapters)
        {
            if (chapter.ChapterName.Contains(searchValue, StringComparison.OrdinalIgnoreCase))
            {
                FilteredChapters?.Add(chapter);
            }
            SearchNode(chapter, searchValue);
        }
    }

    /// <summary>
    /// Depth-first walk of the children that adds matches in tree order. The guard at the top stops
    /// the recursion at leaves.
    /// </summary>
    private void SearchNode(DocumentChapterDto chapter, string searchValue)
    {
        if (chapter?.Chapter?.Any() != true) return;

        foreach (var child in chapter?.Chapter ?? [])
        {
            if (child.ChapterName.Contains(searchValue, StringComparison.OrdinalIgnoreCase))
            {
                FilteredChapters?.Add(child);
            }
            SearchNode(child, searchValue);
        }
    }

    /// <summary>
    /// Selects the clicked result and asks the tree to expand its ancestors so the node becomes
    /// visible. This sets SelectedChapter only; it neither loads content nor changes the URL.
    /// </summary>
    private void OnSearchResultItemClicked(DocumentChapterDto chapter)
    {
        ExpandedChapters.Clear();

        SelectedChapter = chapter;

        ChapterTreeViewRef.ExpandAllParentNodesOfSelectedNode(chapter);

        ShowSearchResultPanel = false;
    }

    /// <summary>
    /// Blur fires before the click on a result. Hiding the panel only after the delay keeps it in
    /// place long enough for that click to reach OnSearchResultItemClicked.
    /// </summary>
    private async Task OnFilterTextBoxBlurAsync()
    {
        await Task.Delay(200).ConfigureAwait(continueOnCapturedContext: false);

        ShowSearchResultPanel = false;
    }

    /// <summary>
    /// Fills the chapter dialog from the target chapter and snapshots its title, order and class
    /// for DisableChapterSubmitBtn.
    /// </summary>
    private void OpenChapterEntryDialog(DocumentChapterDto chapter)
    {
        ChapterForSubmit = chapter;

        ShowChapterEntryDialog = true;

        DisableChapterEntryDialogPrimaryBtn = false;

        ChapterEntryDialogPrimaryBtnText = (ChapterForSubmit?.Id ?? Guid.Empty) == Guid.Empty ? "Add" : "Update";

        // In LMS mode an empty parent means a subject and a set parent means a chapter, while an
        // empty Id means add. For example, parent empty and Id empty gives "Add Subject"; parent
        // set and Id set gives "Update Chapter". Outside LMS mode only the Id matters.
        ChapterEntryDialogTitle = IsLms ? (ChapterForSubmit?.ParentChapterId ?? Guid.Empty) == Guid.Empty && (ChapterForSubmit?.Id ?? Guid.Empty) == Guid.Empty ? "Add Subject" :
            (ChapterForSubmit?.ParentChapterId ?? Guid.Empty) != Guid.Empty && (ChapterForSubmit?.Id ?? Guid.Empty) == Guid.Empty ? "Add Chapter" :
            (ChapterForSubmit?.ParentChapterId ?? Guid.Empty) != Guid.Empty && (ChapterForSubmit?.Id ?? Guid.Empty) != Guid.Empty ? "Update Chapter" :
            (ChapterForSubmit?.ParentChapterId ?? Guid.Empty) == Guid.Empty && (ChapterForSubmit?.Id ?? Guid.Empty) != Guid.Empty ? "Update Subject" :
            "Update Chapter" : (ChapterForSubmit?.Id ?? Guid.Empty) == Guid.Empty ? "Add Chapter" : "Update Chapter";

        ChapterTitleForEntry = ChapterForSubmit?.ChapterName;

        ExistingChapterTitleForEntry = ChapterForSubmit?.ChapterName;

        // A missing order or class is recorded as 0.
        ExistingOrderNo = ChapterForSubmit?.OrderNo ?? 0;
        ExistingClassId = ChapterForSubmit?.ClassId ?? 0;
    }

    /// <summary>
    /// Writes the edited title and audit fields into ChapterForSubmit and sends it through one call
    /// that covers both create and update. On success it closes the dialog and reloads the tree.
    /// </summary>
    private async Task SubmitChapterEntryAsync(bool status)
    {
        if (!status)
        {
            ShowChapterEntryDialog = false;
            return;
        }

        try
        {
            ChapterEntryDialogPrimaryBtnText = "Processing...";

            DisableChapterEntryDialogPrimaryBtn = true;

            ChapterForSubmit.ChapterName = ChapterTitleForEntry;

            ChapterForSubmit.ModifiedDate = DateTime.UtcNow;

            ChapterForSubmit.ModifiedByUserId = AuthResponse?.UserId;

            if (ChapterForSubmit.Id == Guid.Empty)
            {
                ChapterForSubmit.CreatedDate = DateTime.UtcNow;

                ChapterForSubmit.CreatedByUserId = AuthResponse?.UserId;
            }

            ChapterForSubmit.IsLms = IsLms;

            var response = await DocumentClient.SubmitDocumentChapterAsync(ChapterForSubmit).ConfigureAwait(continueOnCapturedContext: false);

            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }

            ToastService.ShowSuccess(response.Message);

            ShowChapterEntryDialog = false;

            // Forces a render so the closed dialog and the spinner show before the awaited reload
            // begins.
            ShowSpinner = true;
            await InvokeAsync(StateHasChanged).ConfigureAwait(continueOnCapturedContext: false);

            await RefreshChaptersAsync().ConfigureAwait(continueOnCapturedContext: false);

            ShowSpinner = false;
        }
        catch (HttpRequestException exception)
        {
            HandleException.HttpRequestException(exception, ToastService);
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
        }
        finally
        {
            // An empty Id, as on a failed create, sets the button back to Add.
            ChapterEntryDialogPrimaryBtnText = (ChapterForSubmit?.Id ?? Guid.Empty) == Guid.Empty ? "Add" : "Update";

            DisableChapterEntryDialogPrimaryBtn = false;
        }
    }
    /// <summary>
    /// Starts a new child chapter under the given chapter, inheriting its class.
    /// </summary>
    private void OnChapterAdd(DocumentChapterDto chapter)
    {
        ChapterForSubmit = new DocumentChapterDto
        {
            ParentChapterId = chapter.Id,
            ClassId = chapter.ClassId
        };
        OpenChapterEntryDialog(ChapterForSubmit);
    }

    /// <summary>
    /// Starts a new top-level entry, with an empty ParentChapterId, in the current ClassId; in LMS
    /// mode the dialog titles it a subject.
    /// </summary>
    private void AddParentChapter()
    {
        ChapterForSubmit = new DocumentChapterDto
        {
            ParentChapterId = Guid.Empty,
            ClassId = ClassId
        };

        OpenChapterEntryDialog(ChapterForSubmit);
    }

    private void OnChapterEdit(DocumentChapterDto chapter)
    {
        ChapterForSubmit = chapter;

        OpenChapterEntryDialog(ChapterForSubmit);
    }

    /// <summary>
    /// Only marks the chapter for deletion; SubmitChapterDeleteConfirmationAsync sends the request.
    /// </summary>
    private void OnChapterDelete(DocumentChapterDto chapter)
    {
        ChapterForSubmit = chapter;
        ShowChapterDeleteConfirmationDialog = true;
        DisableChapterDeleteConfirmationPrimaryBtn = false;
        ChapterDeleteConfirmationPrimaryBtnText = "Delete";
    }

    /// <summary>
    /// Deletes ChapterForSubmit by its Id, then reloads the tree, which picks a chapter again
    /// through RefreshChaptersAsync.
    /// </summary>
    private async Task SubmitChapterDeleteConfirmationAsync(bool status)
    {
        if (!status)
        {
            ShowChapterDeleteConfirmationDialog = false;
            return;
        }

        try
        {
            DisableChapterDeleteConfirmationPrimaryBtn = true;

            ChapterDeleteConfirmationPrimaryBtnText = "Processing...";

            var response = await DocumentClient.DeleteDocumentChapterAsync(ChapterForSubmit.Id, IsLms).ConfigureAwait(continueOnCapturedContext: false);

            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }

            ToastService.ShowSuccess("Chapter deleted successfully");

            ShowChapterDeleteConfirmationDialog = false;

            ShowSpinner = true;
            await InvokeAsync(StateHasChanged).ConfigureAwait(continueOnCapturedContext: false);

            await RefreshChaptersAsync().ConfigureAwait(continueOnCapturedContext: false);

            ShowSpinner = false;
        }
        catch (HttpRequestException exception)
        {
            HandleException.HttpRequestException(exception, ToastService);
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
        }
        finally
        {
            DisableChapterDeleteConfirmationPrimaryBtn = false;

            ChapterDeleteConfirmationPrimaryBtnText = "Delete";
        }
    }

    /// <summary>
    /// Resets the content delete dialog. The content that gets deleted belongs to SelectedChapter.
    /// </summary>
    private void OpenDeleteContentConfirmationDialog()
    {
        ShowContentDeleteConfirmationDialog = true;

        DisableContentDeleteConfirmationPrimaryBtn = false;

        ContentDeleteConfirmationPrimaryBtnText = "Delete";
    }

    /// <summary>
    /// Deletes content by its chapter's id, not by a content id. It then reselects the chapter to
    /// reload whatever the server now holds.
    /// </summary>
    private async Task SubmitContentDeleteConfirmationAsync(bool status)
    {
        if (!status)
        {
            ShowContentDeleteConfirmationDialog = false;
            return;
        }

        try
        {
            DisableContentDeleteConfirmationPrimaryBtn = true;

            ContentDeleteConfirmationPrimaryBtnText = "Processing...";

            var response = await DocumentClient.DeleteDocumentContentAsync(SelectedChapter.Id, IsLms).ConfigureAwait(continueOnCapturedContext: false);

            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }

            ShowContentDeleteConfirmationDialog = false;

            ToastService.ShowSuccess("Content deleted successfully");

            await OnChapterSelectedAsync(SelectedChapter).ConfigureAwait(continueOnCapturedContext: false);
        }
        catch (HttpRequestException exception)
        {
            HandleException.HttpRequestException(exception, ToastService);
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
        }
        finally
        {
            DisableContentDeleteConfirmationPrimaryBtn = false;

            ContentDeleteConfirmationPrimaryBtnText = "Delete";
        }
    }

    /// <summary>
    /// The submit button is disabled when the title is blank, or when the trimmed title and the
    /// order and class all match the snapshot. For example, " Intro " against an existing "Intro"
    /// with the same order and class stays disabled.
    /// </summary>
    private bool DisableChapterSubmitBtn() => string.IsNullOrWhiteSpace(ChapterTitleForEntry) ||
        (ChapterTitleForEntry?.Trim()?.Equals(ExistingChapterTitleForEntry?.Trim(), StringComparison.CurrentCulture) == true &&
        ChapterForSubmit?.OrderNo == ExistingOrderNo && ExistingClassId == ChapterForSubmit?.ClassId);

    /// <summary>
    /// Captures the editor selection first so OnInsertMediasAsync can insert at that spot, then
    /// opens the library and loads its file list.
    /// </summary>
    private async Task OpenMediaLibraryAsync()
    {
        try
        {
            CurrentCursor = await RichEditorRef.GetSelection().ConfigureAwait(continueOnCapturedContext: false);

            ShowMediaLibrary = true;

            ShowMediaLibrarySpinner = true;

            // Lists the files stored under "Documentations" together with their metadata.
            MediaList = (await StorageClient.FetchFileWithMetaDataAsync("Documentations").ConfigureAwait(continueOnCapturedContext: false))!;
        }
        catch (HttpRequestException exception)
        {
            HandleException.HttpRequestException(exception, ToastService);
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
        }
        finally
        {
            ShowMediaLibrarySpinner = false;
        }
    }

    /// <summary>
    /// Builds one HTML fragment from the chosen files. Images become img tags, and other files
    /// become links whose text is the metadata value. For example, a.png and b.pdf give "&lt;br
    /// /&gt;&lt;img src='a.png' alt='' /&gt;&lt;a href='b.pdf'
    /// target='_blank'&gt;name&lt;/a&gt;&lt;br /&gt;".
    /// </summary>
    private async Task OnInsertMediasAsync(List<DtoForFilesWithMetadata> files)
    {
        try
        {
            var fileContent = "<br />";

            foreach (var file in files!)
            {
                // Path.GetExtension keeps the dot, for example ".png" for x/a.png, so
                // ImageExtensions entries are matched in that form.
                if (ScomsConfig.ImageExtensions!.Contains(Path.GetExtension(file.Url)))
                {
                    fileContent += $"<img src='{file.Url}' alt='' />";
                }
                else
                {
                    fileContent += $"<a href='{file.Url}' target='_blank'>{file?.Metadata?.Value}</a>";
                }
            }

            fileContent += "<br />";

            // With no captured selection, the editor's full HTML is read back and rewritten with
            // the fragment appended.
            if (CurrentCursor == null)
            {
                var content = await RichEditorRef.GetHTML().ConfigureAwait(continueOnCapturedContext: false);
                await RichEditorRef.SetHtmlAsync(content + fileContent).ConfigureAwait(continueOnCapturedContext: false);
            }
            else
            {
                await RichEditorRef.InsertHtmlAsync(CurrentCursor, fileContent).ConfigureAwait(continueOnCapturedContext: false);
            }
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
        }
    }

    /// <summary>
    /// Uploads only the first chosen file as multipart form data, together with a JSON upload
    /// request. On success it reopens the media library so the new file is listed.
    /// </summary>
    private async Task UploadImageAsync(InputFileChangeEventArgs e)
    {
        try
        {
            var file = e.GetMultipleFiles().FirstOrDefault();

            var dataContext = new MultipartFormDataContent();

            // OpenReadStream limits reading to 10240000 bytes; a larger file throws, and the
            // general catch shows the message.
            var fileContent = new StreamContent(file!.OpenReadStream(10240000));

            fileContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(file!.ContentType);

            // The part name is sent with literal quote characters around files.
            dataContext.Add(fileContent, $"\"files\"", file!.Name);

            var uploadRequest = new DtoForFileUpload
            {
                RequestFor = FileRequestFor.Documentation,
                Value = Guid.NewGuid().ToString()
            };

            dataContext.Add(new StringContent(JsonSerializer.Serialize(uploadRequest)), "uploadRequest");

            var response = await StorageClient.UploadFileAsync(dataContext).ConfigureAwait(continueOnCapturedContext: false);

            if (response.IsSuccess)
            {
                ToastService.ShowSuccess("Image upload successfully!");
                await OpenMediaLibraryAsync().ConfigureAwait(continueOnCapturedContext: false);
                return;
            }

            ToastService.ShowError(response.Message);
        }
        catch (HttpRequestException exception)
        {
            HandleException.HttpRequestException(exception, ToastService);
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
        }
    }

    /// <summary>
    /// Copies the editor HTML into DocContent so the viewer dialog can show and edit the raw
    /// markup.
    /// </summary>
    private async Task OpenHtmlViewerDialogAsync()
    {
        DocContent = await RichEditorRef.GetHTML().ConfigureAwait(continueOnCapturedContext: false);

        ShowHtmlViewerDialog = true;
    }

    /// <summary>
    /// Confirming writes DocContent back into the editor, replacing its whole content; dismissing
    /// discards the edits.
    /// </summary>
    private async Task SubmitHtmlViewerDialogAsync(bool status)
    {
        if (!status)
        {
            ShowHtmlViewerDialog = false;
            return;
        }

        await RichEditorRef.SetHtmlAsync(DocContent).ConfigureAwait(continueOnCapturedContext: false);

        ShowHtmlViewerDialog = false;
    }

    private async Task CursorCaptureAsync()
    {
        object cursorPosition = await RichEditorRef.GetSelection().ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// Switching class reloads the tree. The per-class query applies only when IsLms is set and the
    /// id is above zero.
    /// </summary>
    private async Task OnClassChangedForFilterAsync(int classId)
    {
        ClassId = classId;

        await RefreshChaptersAsync().ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// Depth-first search by id that returns the first match or null. It starts from Chapters when
    /// no list is given and recurses into each node's Chapter list.
    /// </summary>
    private DocumentChapterDto GetChapter(Guid chapterId, List<DocumentChapterDto> chapters = null)
    {
        foreach (var chapter in chapters ?? Chapters)
        {
            if (chapter.Id == chapterId)
            {
                return chapter;
            }

            var existingChapter = GetChapter(chapterId, chapter.Chapter ?? []);
            if (existingChapter != null)
            {
                return existingChapter;
            }
        }

        return null;
    }
}
