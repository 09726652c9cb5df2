/*
 * Runs a two-pane chat between a parent and school staff. The left pane lists conversations, and
 * the right pane shows one conversation's messages with paging, sending, file attachments and
 * unsend. OnInitializedAsync treats the user as a parent when ParentId is positive and as staff
 * otherwise. It then loads lookup data and calls RefreshConversationsAsync, which opens the first
 * active conversation. Selection handlers replace CurrentConversation and reload the shared
 * Messages list, OffSetMessageValue and PaginatedMessages, which scroll paging builds on.
 * BuildRenderTree draws the UI by hand. A script-side reference registered after the first render
 * carries resize and scroll callbacks, and DisposeAsync releases it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Conversation;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.Meeting;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.StringHelper;
using CYRODEX.UI.Components.Interface;
using NepDate;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.FileUpload;
using Allevik.Scoms.Shared.Components.ImagePopup;
using Allevik.Scoms.Shared.Components.ListView;
using Allevik.Scoms.Shared.Components.Persona;
using Allevik.Scoms.Shared.Components.Skeleton;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Conversation;
using Allevik.Scoms.Shared.Services;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;
using IAssignmentClient = CYRODEX.Client.Interface.HRM.IAssignmentClient;

namespace Allevik.Scoms.Utilities.Components.Conversation
{
    /// <summary>
    /// Represents the ConversationComponent.
    /// </summary>
    public class ConversationComponent : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Inline style shared by sent and received message paragraphs. Long unbroken words wrap
        /// inside the bubble instead of widening it.
        /// </summary>
        private const string MessageTextStyle = "width: auto !important; word-wrap: break-word !important; overflow-wrap: break-word !important; word-break: break-word !important;";

        [Inject] public AuthenticationStateProvider AuthenticationStateProvider { get; set; }
        [Inject] private IAuthService AuthService { get; set; }
        [Inject] private IMasterDataService MasterDataService { get; set; }
        [Inject] private ILocalStorageService LocalStorageService { get; set; }
        [Inject] private IConversationService ConversationService { get; set; }
        [Inject] private IToastService ToastService { get; set; }
        [Inject] private IStorageClient StorageClient { get; set; }
        [Inject] private JsInteropService JsService { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private IEmployeeInfoClient EmployeeInfoClient { get; set; }
        [Inject] private IParentClient ParentClient { get; set; }
        [Inject] private IAssignmentClient AssignmentClient { get; set; }
        /// <summary>
        /// Used as the ReferenceId when matching or creating a conversation.
        /// SelectedParentWithStudentChangedAsync overwrites it with the chosen student's id before
        /// starting a chat.
        /// </summary>
        [Parameter] public int StudentId { get; set; }
        [Parameter] public short ClassId { get; set; }
        /// <summary>
        /// A positive ParentId makes the logged-in user a parent and is used as LoggedInId.
        /// Otherwise the user is staff and StaffId is used, even if StaffId is zero.
        /// </summary>
        [Parameter] public int ParentId { get; set; }
        [Parameter] public int StaffId { get; set; }
        /// <summary>
        /// Page size sent with every message request. Each page is appended to Messages, so the
        /// loaded count grows by up to this many per scroll.
        /// </summary>
        [Parameter] public int LimitMessageValue { get; set; } = 15;
        [Parameter] public short SectionId { get; set; }
        /// <summary>
        /// CSS height of both pane bodies. The chat box uses calc with this value minus 40px to
        /// leave room for the header row.
        /// </summary>
        [Parameter] public string Height { get; set; } = "50vh";
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string ApplicationUrl { get; set; }
        [Parameter] public string MenuUrl { get; set; }
        /// <summary>
        /// Taken from ScomsConfig.UserYear when the component is created. It is passed to the
        /// employee, assignment and parent lookups, but SelectedClassChangedAsync reads
        /// ScomsConfig.UserYear directly.
        /// </summary>
        [Parameter] public short YearId { get; set; } = ScomsConfig.UserYear;
        private List<DtoForEmployeeDashboard> Staffs { get; set; } = new();
        /// <summary>
        /// The sidebar's data source. It holds active or archived conversations depending on which
        /// load ran last, and SendMessageAsync moves the current conversation to its front.
        /// </summary>
        private IEnumerable<DtoForConversation> Conversations { get; set; } = Array.Empty<DtoForConversation>();
        /// <summary>
        /// Scratch list filled only by SelectedUserChangedAsync. It combines the shown list with
        /// freshly fetched active and archived conversations so an existing chat can be found
        /// before a new one is created.
        /// </summary>
        private List<DtoForConversation> EntireConversations { get; set; } = new();
        /// <summary>
        /// The raw page most recently returned by the service, kept before it is merged into
        /// Messages.
        /// </summary>
        private IEnumerable<DtoForMessage> DescMessages { get; set; } = Array.Empty<DtoForMessage>();
        private IEnumerable<DtoForMessage> ExistingMessages { get; set; } = Array.Empty<DtoForMessage>();
        /// <summary>
        /// Last paged response. Its TotalRows is the upper bound OnScrollToTopAsync checks, and it
        /// stays null until RefreshMessagesAsync has run once.
        /// </summary>
        private DtoForMessageReturn PaginatedMessages { get; set; }
        /// <summary>
        /// The list the chat box renders. After every load it is sorted oldest first and made
        /// unique by MessageId, and SendMessageAsync appends optimistic entries to its end.
        /// </summary>
        private List<DtoForMessage> Messages { get; set; } = new();
        /// <summary>
        /// The open conversation. It is set to an empty instance at start and when the archive is
        /// empty, so the header, rows and send code read blank ids instead of null.
        /// </summary>
        private DtoForConversation CurrentConversation { get; set; }
        /// <summary>
        /// Draft bound to the text box and the attachment preview. A fresh instance replaces it on
        /// each send, which clears the input immediately.
        /// </summary>
        private DtoForMessage SendMessage { get; set; }
        /// <summary>
        /// Keeps the object that was added to Messages during a send, so the result handling
        /// updates that same entry after SendMessage has been replaced.
        /// </summary>
        private DtoForMessage SendingMessage { get; set; }
        private DtosForOrgnAuthResponse AuthResponse { get; set; }
        private List<DtoForUserInfo> UserInfos { get; set; } = new();
        /// <summary>
        /// Width threshold below which only one pane shows at a time. Compared with values from
        /// JsService.GetScreenWidthAsync.
        /// </summary>
        private int MinScreenWidth { get; set; } = 767;
        /// <summary>
        /// Count of loaded messages, used as the offset for the next page. For example, after 15
        /// messages load it is 15 and the next request starts there.
        /// </summary>
        private int OffSetMessageValue { get; set; } = 0;
        private string SideBarTitle { get; set; }
        private bool ShowSpinner { get; set; } = false;
        private bool ShowImagePreview { get; set; }
        private bool ShowBackBtn { get; set; } = false;
        private bool ShowMsgBackBtn { get; set; } = false;
        /// <summary>
        /// Together with ShowMsgList, this decides which panes BuildRenderTree draws. Both are true
        /// on wide screens, and on narrow screens the handlers flip them so only one shows.
        /// </summary>
        private bool ShowMsgSidebar { get; set; } = true;
        private bool ShowMsgList { get; set; } = true;
        private bool ShowMsgSpinner { get; set; } = false;
        private bool ShowUserInfoesDropdown { get; set; }
        /// <summary>
        /// Id of the sent message under the mouse pointer. OnMouseLeave sets it to -1, which
        /// matches no saved message because the unsend menu also requires an id above zero.
        /// </summary>
        private int MessageIdForToggle { get; set; }
        private int ScreenWidth { get; set; }
        private ElementReference MessageBoxRef { get; set; }
        /// <summary>
        /// Handle given to the script side through registerInboxComponent so it can call the
        /// JSInvokable methods below. DisposeAsync disposes it.
        /// </summary>
        private DotNetObjectReference<ConversationComponent> ComponentReference { get; set; }
        private int SelectedUserId { get; set; }
        /// <summary>
        /// Always the opposite of LoggedInUserType: staff users pick parents, parent users pick
        /// staff.
        /// </summary>
        private UserType SelectedUserType { get; set; }
        private int LoggedInId { get; set; }
        private UserType LoggedInUserType { get; set; }
        /// <summary>
        /// Staff a parent may message. It is loaded only for parent users and feeds the teacher
        /// dropdown.
        /// </summary>
        private List<DtoForCommunicateEemployee> CommunicateEmployees { get; set; }
        /// <summary>
        /// Classes offered to staff in the new-conversation picker. Admins get every class of the
        /// office type, other staff get their assigned classes.
        /// </summary>
        private List<DtoForStudentClasses> TeacherAssignedClasses { get; set; }
        private List<DtoForStudentSection> TeacherAssignedSections { get; set; }
        /// <summary>
        /// Parent and student pairs for the chosen class and section. The items themselves are the
        /// dropdown values.
        /// </summary>
        private IEnumerable<DtoForParentWithStudent> Parents { get; set; }
        private short SelectedClassId { get; set; }
        public short SelectedSectionId { get; set; }
        public short OfficeId { get; set; } = ScomsConfig.OfficeId;
        public DtoForParentWithStudent SelectedParentWithStudent { get; set; }
        private bool ShowFileUploadSpinner { get; set; } = false;
        public bool ShowMessageSpinner { get; set; }
        public bool ShowNewConversationSection { get; set; } = false;
        public bool ShowSendMsgSpinner { get; set; } = false;
        public bool DisableSendMsgBtn { get; set; } = false;
        public List<DtoForStudentClasses> Classes { get; set; }
        public List<DtoForStudentSection> Sections { get; set; }
        public DtoForOfficeDetail OfficeDetail { get; set; }
        public List<string> UserRoles { get; set; }
        public bool ShowSectionSpinner { get; set; } = false;
        public bool ShowParentSpinner { get; set; } = false;
        /// <summary>
        /// Loads everything the first render needs in a fixed order: stored organisation and office
        /// info, master classes and sections, and role claims. It then sets the user type, loads
        /// the people the user may start a chat with, and loads the active conversations.
        /// ShowSpinner hides the whole component until the finally block clears it, and any failure
        /// becomes a toast instead of an exception.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                SideBarTitle = "Chats";
                // AuthResponse supplies EmployeeInfo.StaffId, which SelectedClassChangedAsync uses
                // for the non-admin section lookup.
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                // OfficeDetail.TypeId is the filter used below to build an admin's class list.
                OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
                Classes = await MasterDataService.GetClassesAsync().ConfigureAwait(false);
                Sections = await MasterDataService.GetSectionsAsync().ConfigureAwait(false);

                UserRoles = await AuthService.GetRolesFromClaimAsync(AuthenticationStateProvider).ConfigureAwait(false);

                // ParentId takes priority. For example, ParentId 0 with StaffId 12 gives Staff
                // with LoggedInId 12, and ParentId 5 gives Parent with LoggedInId 5 whatever
                // StaffId holds.
                LoggedInUserType = ParentId > 0 ? UserType.Parent : UserType.Staff;

                LoggedInId = ParentId > 0 ? ParentId : StaffId;
                // Both objects must exist before RefreshConversationsAsync runs, because it writes
                // SendMessage.Content and DocPath, and rendering reads
                // CurrentConversation.ConversationId.
                SendMessage = new();
                CurrentConversation = new();
                // The width is read once here. After this only WindowResized updates ScreenWidth.
                ScreenWidth = await JsService.GetScreenWidthAsync().ConfigureAwait(false);
                if (LoggedInUserType == UserType.Parent)
                {
                    CommunicateEmployees = await EmployeeInfoClient.GetCommunicateEmployeesAsync(YearId, ClassId, SectionId).ConfigureAwait(false);
                    // DistinctBy keeps the first entry for each StaffId, so a staff member
                    // returned more than once appears once in the teacher dropdown.
                    CommunicateEmployees = CommunicateEmployees.DistinctBy(x => x.StaffId).ToList();
                }
                else
                {
                    // The role name is compared exactly. Only "Orgn Admin" gets the locally
                    // filtered master list, and all other staff get the assignment client's
                    // result.
                    if (UserRoles.Contains("Orgn Admin"))
                    {
                       TeacherAssignedClasses = Classes.Where(x=>x.TypeId == (short)OfficeDetail.TypeId).ToList();
                    }
                    else
                    {
                        TeacherAssignedClasses = await AssignmentClient.GetTeacherAssignedClassAsync((short)StaffId, YearId).ConfigureAwait(false);
                    }
                }
               
                // Scrolling runs after the conversations and their embedded messages are in place,
                // so the newest message is in view.
                await RefreshConversationsAsync().ConfigureAwait(false);
                await JsService.ScrollToBottomAsync("chatbox").ConfigureAwait(false);
                // On a narrow screen the first view shows only the sidebar, with no back arrow
                // until a conversation is opened.
                if (ScreenWidth < MinScreenWidth)
                {
                    ShowMsgList = false;
                    ShowMsgBackBtn = false;
                }

            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                ShowSpinner = false;
            }
         
        }
        /// <summary>
        /// JS interop runs after rendering, when the page exists. Checking firstRender registers
        /// the component with registerInboxComponent only once, creating a single reference.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                ComponentReference = DotNetObjectReference.Create(this);
                await JSRuntime.InvokeVoidAsync("registerInboxComponent", ComponentReference).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Reloads active conversations and opens the first one. Messages is filled from the
        /// messages embedded in that conversation, not from a paged request, so PaginatedMessages
        /// is left unchanged. The sidebar title button also calls this, which is how the archive
        /// view returns to active chats.
        /// </summary>
        private async Task RefreshConversationsAsync()
        {
            try
            {
                ShowSpinner = true;
                SideBarTitle = "Chats";
                ShowBackBtn = false;
                Conversations = await ConversationService.GetConversationsAsync(LoggedInId, LoggedInUserType, ConversationStatus.Active).ConfigureAwait(false);
                // An empty list returns before anything else changes, so the previous
                // CurrentConversation and Messages stay on screen.
                if (Conversations?.Any() == false) return;
                CurrentConversation = Conversations.FirstOrDefault();
                OffSetMessageValue = 0;
                Messages.Clear();
                DescMessages = CurrentConversation?.ConversationMessages?.Messages.ToList();
                Messages.AddRange(DescMessages);
                // Sorting by SentAt puts the newest message at the bottom. DistinctBy then keeps
                // the first copy of each id, so ids 7 (10:02), 5 (10:00), 7 (10:02) become 5, 7.
                Messages = Messages.OrderBy(x => x.SentAt).DistinctBy(x => x.MessageId).ToList();
                if (Messages is null) return;
                // The next page starts after what is loaded. Ten embedded messages give an offset
                // of 10.
                OffSetMessageValue = Messages.Count();
                SendMessage.Content = string.Empty;
                SendMessage.DocPath = string.Empty;
                ShowImagePreview = false;
                // On narrow screens the method returns here, so the viewed flags below are only
                // set when both panes are visible.
                if (ScreenWidth < MinScreenWidth) return;
                // These flags drive bold versus normal text in RenderConversationItem. The code
                // here sets them only in memory.
                CurrentConversation.IsSenderView = LoggedInUserType == CurrentConversation.SenderType;
                CurrentConversation.IsReceiverView = LoggedInUserType == CurrentConversation.ReceiverType;

            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                ShowSpinner = false;
            }
        }
        /// <summary>
        /// With nextPage the loaded messages are kept and the page after them is fetched;
        /// otherwise the list is cleared and the first page is fetched.
        /// </summary>
        private async Task RefreshMessagesAsync(bool nextPage = false)
        {
            try
            {
                ShowMessageSpinner = true;
                // A first-page load drops everything and restarts at offset 0. With nextPage the
                // previous offset is kept, so the request continues after the loaded messages.
                if (!nextPage)
                {
                    Messages.Clear();
                    OffSetMessageValue = 0;
                }
                // Each request asks for LimitMessageValue messages (15 by default) from the offset.
                PaginatedMessages = await ConversationService.GetMessagesByConversationIdAsync(CurrentConversation.ConversationId, LoggedInId, LoggedInUserType, OffSetMessageValue, LimitMessageValue).ConfigureAwait(false);
                DescMessages = PaginatedMessages?.Messages?.ToList();
                // The new page is added before sorting, so older messages end up above the loaded
                // ones and duplicates are removed by id. For example, 15 loaded plus a page of 15
                // older gives 30 messages and an offset of 30.
                Messages.AddRange(DescMessages);
                Messages = Messages.OrderBy(x => x.SentAt).DistinctBy(x => x.MessageId).ToList();
                if (Messages is null) return;
                OffSetMessageValue = Messages.Count();
                // Every reload also clears the draft text and the attachment path, and hides the
                // preview.
                SendMessage.Content = string.Empty;
                SendMessage.DocPath = string.Empty;
                ShowImagePreview = false;
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                ShowMessageSpinner = false;
            }
        }
        /// <summary>
        /// Handler for the header refresh button. It reloads the first page, then scrolls to the
        /// newest message.
        /// </summary>
        private async Task RefreshMessagesAndScrollDownAsync()
        {
           await RefreshMessagesAsync().ConfigureAwait(false);
          await JsService.ScrollToBottomAsync("chatbox").ConfigureAwait(false);
        }
        /// <summary>
        /// Switches the message pane to the clicked conversation. It removes any pending
        /// attachment, resets paging, marks the conversation viewed and loads its first page.
        /// </summary>
        private async Task OnConversationItemClickedAsync(DtoForConversation conversation)
        {

            try
            {
                ShowMessageSpinner = true;
                // On a narrow screen, opening a chat swaps the sidebar for the message pane and
                // shows the back arrow.
                if (ScreenWidth < MinScreenWidth)
                {
                    ShowMsgSidebar = false;
                    ShowMsgList = true;
                    ShowMsgBackBtn = true;
                }
                // An attachment already uploaded for the draft is deleted from storage before
                // switching, so it is not carried into another conversation.
                if (!string.IsNullOrWhiteSpace(SendMessage.DocPath))
                {
                    await RemoveSelectedFile();
                }
                CurrentConversation = conversation;
                OffSetMessageValue = 0;
                Messages.Clear();
                CurrentConversation.IsSenderView = LoggedInUserType == CurrentConversation.SenderType;
                CurrentConversation.IsReceiverView = LoggedInUserType == CurrentConversation.ReceiverType;
                // RefreshMessagesAsync clears its state again and sets ShowMessageSpinner false in
                // its own finally. The finally below repeats that and then re-renders.
                await RefreshMessagesAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
               ShowMessageSpinner = false;
                // Re-rendering first means the chat box already holds the new messages when
                // ScrollToBottomAsync measures it.
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
                await JsService.ScrollToBottomAsync("chatbox").ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Sends the draft optimistically. The message is shown at once with a "Sending..." state,
        /// the draft is replaced so the user can keep typing, and the entry is updated when the
        /// service replies.
        /// </summary>
        private async Task SendMessageAsync()
        {
            try
            {
                // The send goes ahead only when there is text, or the attachment URL starts with
                // the storage prefix that uploads return. Empty text with no attachment returns,
                // while empty text with an uploaded file continues.
                if (SendMessage?.DocPath?.StartsWith("https://media-storage.example", StringComparison.OrdinalIgnoreCase) != true && string.IsNullOrWhiteSpace(SendMessage?.Content)) return;
                SendMessage.MsgSenderId = LoggedInId;
                SendMessage.MsgSenderType = LoggedInUserType;
                // A UTC timestamp puts the message after the loaded ones when Messages is next
                // sorted by SentAt.
                SendMessage.SentAt = DateTime.UtcNow;
                SendMessage.ConversationId = CurrentConversation.ConversationId;
                // With MessageId still 0 and IsSending true, BuildSentMessage shows the bubble
                // with a "Sending..." line.
                SendMessage.IsSending = true;
                Messages.Add(SendMessage);
                SendingMessage = SendMessage;
                // Replacing SendMessage clears the text box and preview, while SendingMessage
                // still points at the entry already in Messages.
                SendMessage = new();
                ShowImagePreview = false;
                await JsService.ScrollToBottomAsync("chatbox").ConfigureAwait(false);
                var messageSendResult = await ConversationService.SubmitMessageAsync(SendingMessage).ConfigureAwait(false);
                if (messageSendResult.IsSuccess)
                {
                    SendingMessage.IsSending = false;
                    // Removing and re-adding moves the entry to the end with its server id. With
                    // an id above zero and IsSending false, it renders as a plain bubble with an
                    // unsend menu.
                    Messages.Remove(SendingMessage);
                    SendingMessage.MessageId = messageSendResult.Id;
                    Messages.Add(SendingMessage);
                    // The current conversation moves to the top of the sidebar, and the others
                    // keep their order.
                    Conversations = new DtoForConversation[] { CurrentConversation }.Concat(Conversations.Where(c => c.ConversationId != CurrentConversation.ConversationId)).ToList();

                    // Attachment messages get a fixed label chosen by file extension, and text
                    // messages show their text. GetLastContentPreview makes the same mapping when
                    // LastContent holds a storage URL from the server.
                    if (!string.IsNullOrWhiteSpace(SendingMessage?.DocPath))
                    {
                        if (IsImage(SendingMessage?.DocPath))
                        {
                             CurrentConversation.LastContent = "Image is transfered";
                        }
                        else
                        {
                            CurrentConversation.LastContent = "File is transfered";
                        }
                    }
                    else
                    {
                        CurrentConversation.LastContent = SendingMessage.Content;
                    }
                    await InvokeAsync(StateHasChanged).ConfigureAwait(false);
                    CurrentConversation.IsSenderView = LoggedInUserType == CurrentConversation.SenderType;
                    CurrentConversation.IsReceiverView = LoggedInUserType == CurrentConversation.ReceiverType;
                }
                else
                {
                    // On failure MessageId stays 0 and IsSending becomes false, so the bubble gets
                    // the warning icon and "Not delivered".
                    SendingMessage.IsSending = false;
                }

            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, false);
                // An exception leaves the entry in the same undelivered state as a failed result.
                SendingMessage.IsSending = false;
            }
        }
        /// <summary>
        /// Switches the sidebar to archived conversations with a back arrow in the title. The title
        /// button returns to active chats through RefreshConversationsAsync.
        /// </summary>
        private async Task GetArchiveConversationsAsync()
        {

            try
            {
                ShowSpinner = true;
                SideBarTitle = "Archived Chats";
                ShowBackBtn = true;
                if (!string.IsNullOrWhiteSpace(SendMessage.DocPath))
                {
                    await RemoveSelectedFile();
                }
                Conversations = await ConversationService.GetConversationsAsync(LoggedInId, LoggedInUserType, ConversationStatus.Archived).ConfigureAwait(false);
                // An empty archive clears the message pane and sets an empty CurrentConversation,
                // so the header shows no name.
                if (Conversations?.Any() == false)
                {
                    Messages.Clear();
                    CurrentConversation = new();
                    return;
                }
                // The first archived conversation is selected and highlighted, but its messages
                // are not loaded here. The pane stays empty until an item is clicked or refresh is
                // pressed.
                CurrentConversation = Conversations.FirstOrDefault();

                OffSetMessageValue = 0;
                Messages.Clear();

                await JsService.ScrollToBottomAsync("chatbox").ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                ShowSpinner = false;
            }
        }
        /// <summary>
        /// Uploads one picked file as multipart form data with a JSON upload request. On success
        /// the returned media URL becomes the draft's DocPath, which enables the send button and
        /// the preview.
        /// </summary>
        private async Task FileUploadAsync(InputFileChangeEventArgs e)
        {
            // Passed to OpenReadStream as the byte limit. Reading a larger file throws, and the
            // general catch below turns that into a toast.
            int maxFileSize = 10240000;
            try
            {
                ShowFileUploadSpinner = true;
                // The preview box opens at once and shows a spinner until the finally block clears
                // ShowFileUploadSpinner.
                ShowImagePreview = true;
                // GetMultipleFiles throws if more than 10 files were picked. Otherwise only the
                // first file is uploaded.
                var file = e.GetMultipleFiles(10).FirstOrDefault();
                MultipartFormDataContent dataContext = new MultipartFormDataContent();
                var fileContent = new StreamContent(file.OpenReadStream(maxFileSize));
                fileContent.Headers.ContentType = new MediaTypeHeaderValue(file.ContentType);
                // The form field name is passed with literal quotes around it.
                dataContext.Add(fileContent, name: "\"files\"", fileName: file.Name);
                var uploadRequest = new DtoForFileUpload
                {
                    RequestFor = FileRequestFor.Conversation,
                    Value = Guid.NewGuid().ToString()
                };
                // The request object is serialized to JSON as a second form part. Value is a fresh
                // GUID string for every upload.
                dataContext.Add(new StringContent(JsonSerializer.Serialize(uploadRequest)), "uploadRequest");
                Response response = await StorageClient.UploadFileAsync(dataContext).ConfigureAwait(false);
                if (response.IsSuccess)
                {
                    // DocPath now holds the returned URL, which SendMessageAsync checks against
                    // the storage prefix.
                    SendMessage.DocPath = response?.MediaUrl;
                }
                else
                {
                    ToastService.ShowError(response.Message, false); 
                }
            }
            catch (HttpRequestException ex)
            {
                ToastService.ShowError(ex.Message, false);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, false);
            }
            finally
            {
                ShowFileUploadSpinner = false;
            }
        }
        /// <summary>
        /// Hover over a sent row records its id, so BuildSentMessage draws the unsend menu beside
        /// that message only.
        /// </summary>
        private void OnMouseIn(int messageId)
        {
            MessageIdForToggle = messageId;
        }
        private void OnMouseLeave()
        {
            MessageIdForToggle = -1;
        }

        /// <summary>
        /// Asks the service to hide one message for the current user only. On success the local
        /// entry's delete type changes, and BuildSentMessage then draws nothing for it, since it
        /// renders only default and everyone-deleted states.
        /// </summary>
        private async Task MsgUnsendForMeAsync(int messageId)
        {
            try
            {
                var messageUnsend = new DtoForDeleteMessage
                {
                    MessageId = messageId,
                    LoggedInId = LoggedInId,
                    LoggedInUserType = LoggedInUserType,
                    MessageDeleteType = MessageDeleteType.MessageDeletedForMe
                };

                var response = await ConversationService.DeleteMessageAsync(messageUnsend).ConfigureAwait(false);
                if (response.IsSuccess)
                {
                    // The message is found by id among the loaded ones. On success, the first copy
                    // with that id gets the new state.
                    var message = Messages.FirstOrDefault(x => x.MessageId == messageId);
                    message.MessageDeleteType = MessageDeleteType.MessageDeletedForMe;
                }
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
        }
        /// <summary>
        /// Deletes a message for both sides. On success the local copy is marked, and the sender
        /// then sees "You unsent a message" or "You unsent a file" in place of the content.
        /// </summary>
        private async Task MsgUnsendForAllAsync(int messageId)
        {
            try
            {
                var messageUnsend = new DtoForDeleteMessage
                {
                    MessageId = messageId,
                    LoggedInId = LoggedInId,
                    LoggedInUserType = LoggedInUserType,
                    MessageDeleteType = MessageDeleteType.MessageDeletedForEveryOne
                };

                var response = await ConversationService.DeleteMessageAsync(messageUnsend).ConfigureAwait(false);
                if (response.IsSuccess)
                {
                    var message = Messages.FirstOrDefault(x => x.MessageId == messageId);
                    message.MessageDeleteType = MessageDeleteType.MessageDeletedForEveryOne;
                }
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
        }
        /// <summary>
        /// Opens a chat with the chosen person for the current StudentId. The existing conversation
        /// is reused if one exists in either direction, active or archived. Otherwise a new one is
        /// created and the active list reloaded. A value of zero or less means the dropdown was
        /// cleared.
        /// </summary>
        private async Task SelectedUserChangedAsync(int selectedUserId)
        {
            try
            {
                ShowSpinner = true;
                ShowNewConversationSection = false;
                SelectedUserId = selectedUserId;
                SelectedUserType = LoggedInUserType == UserType.Staff ? UserType.Parent : UserType.Staff;
                if (ScreenWidth < MinScreenWidth)
                {
                    ShowMsgSidebar = false;
                    ShowMsgList = true;
                    ShowMsgBackBtn = true;
                }
                // On a cleared selection, narrow screens go back to the sidebar, and any uploaded
                // draft attachment is deleted.
                if (SelectedUserId <= 0)
                {
                    if (ScreenWidth < MinScreenWidth)
                    {
                        ShowMsgSidebar = true;
                        ShowMsgList = false;
                        ShowMsgBackBtn = false;
                    }

                    ShowUserInfoesDropdown = false;
                    if (!string.IsNullOrWhiteSpace(SendMessage.DocPath))
                    {
                        await RemoveSelectedFile();
                    }
                    return;
                }
                // Duplicates in this combined list are harmless because only the first match is
                // used.
                EntireConversations = Conversations.ToList();
                EntireConversations.AddRange(await ConversationService.GetConversationsAsync(LoggedInId, LoggedInUserType, ConversationStatus.Active).ConfigureAwait(false));
                EntireConversations.AddRange(await ConversationService.GetConversationsAsync(LoggedInId, LoggedInUserType, ConversationStatus.Archived).ConfigureAwait(false));
                // A match needs the selected person on either side plus the same student
                // reference. For example, a staff-started chat with parent 42 has ReceiverId 42
                // and ReceiverType Parent, so selecting parent 42 as staff matches the second
                // clause.
                var conversationExist = EntireConversations?.FirstOrDefault(x => (x.SenderId == SelectedUserId &&
                                x.SenderType == SelectedUserType &&
                                x.ReferenceId == StudentId) ||
                                (x.ReceiverId == SelectedUserId &&
                                x.ReceiverType == SelectedUserType &&
                                x.ReferenceId == StudentId));

                if (conversationExist != null)
                {
                    CurrentConversation = conversationExist;
                    OffSetMessageValue = 0;
                    Messages.Clear();
                    await RefreshMessagesAsync().ConfigureAwait(false);
                    await JsService.ScrollToBottomAsync("chatbox").ConfigureAwait(false);
                    return;
                }
                // New conversations always have the logged-in user as sender and the selected
                // person as receiver, tied to StudentId.
                var conversationToSubmit = new DtoForConversation
                {
                    SenderId = LoggedInId,
                    SenderType = LoggedInUserType,
                    ReceiverId = SelectedUserId,
                    ReceiverType = SelectedUserType,
                    ReferenceId = StudentId
                };
                DtoForResponse response = await ConversationService.SubmitConversationAsync(conversationToSubmit).ConfigureAwait(false);
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message, true);
                    return;
                }

                // After creating, the active list is reloaded, and RefreshConversationsAsync opens
                // whichever conversation the service returns first.
                await RefreshConversationsAsync().ConfigureAwait(false);

            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                ShowSpinner = false;
                // The picker dropdown is hidden on every exit path, including early returns and
                // errors.
                ShowUserInfoesDropdown = false;
            }
        }
        /// <summary>
        /// The back arrow only matters on narrow screens. It hides the message pane and shows the
        /// sidebar again, and on wide screens it does nothing.
        /// </summary>
        private void OnMsgBackBtnClicked(MouseEventArgs obj)
        {
            if (ScreenWidth >= MinScreenWidth) return;
            ShowMsgList = false;
            ShowMsgBackBtn = false;
            ShowMsgSidebar = true;
        }
        /// <summary>
        /// Deletes the uploaded draft file by its URL, then clears DocPath and hides the preview.
        /// If the removal throws, the path and preview stay and a toast is shown.
        /// </summary>
        private async Task RemoveSelectedFile()
        {
            try
            {
                await StorageClient.RemoveFileAsync(SendMessage.DocPath).ConfigureAwait(false);
                SendMessage.DocPath = string.Empty;
                ShowImagePreview = false;
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
        }
        /// <summary>
        /// Called by the script side after the window size changes. Below MinScreenWidth the
        /// message panel is hidden unless a conversation is open. At or above it, both panes are shown.
        /// </summary>
        [JSInvokable("WindowResized")]
        public async Task WindowResized()
        {
            // The width is read again from the page, and the first render here uses the old pane
            // flags.
            ScreenWidth = await JsService.GetScreenWidthAsync().ConfigureAwait(false);
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            if (ScreenWidth < MinScreenWidth)
            {
                // A visible sidebar means no chat is open, so the message pane is hidden. If a
                // chat is open, the message pane stays.
                if (ShowMsgSidebar)
                {
                    ShowMsgList = false;
                    ShowMsgBackBtn = false;
                }
                return;
            }
            ShowMsgSidebar = true;
            ShowMsgList = true;
            ShowMsgBackBtn = false;

        }
        /// <summary>
        /// Called from the script side through the reference registered in OnAfterRenderAsync. The
        /// work goes through RefreshMessagesAsync, which keeps the loaded messages and fetches the
        /// next page from the current offset.
        /// </summary>
        [JSInvokable]
        public async Task OnScrollToTopAsync()
        {
            // Stops once the loaded count has reached the server total. For example, 15 loaded of
            // 15 total means nothing is fetched. Before any page request PaginatedMessages is null
            // and the next page is fetched.
            if (PaginatedMessages != null && OffSetMessageValue >= PaginatedMessages.TotalRows)
            {
                return;
            }
            // nextPage keeps the loaded messages and appends the older page, and the render
            // afterwards shows them.
            await RefreshMessagesAsync(nextPage: true).ConfigureAwait(false);
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
        /// <summary>
        /// Releases the script handle, then asks the page to drop its scroll listener for the chat
        /// box element captured in BuildChatBox.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            ComponentReference?.Dispose();
            await JSRuntime.InvokeVoidAsync("disposeScrollListener", MessageBoxRef);
        }
        /// <summary>
        /// Third step of the staff picker: loads parent and student pairs for the class chosen
        /// earlier and this section. A value of zero or less returns at once and leaves Parents as
        /// it was.
        /// </summary>
        private async Task SelectedSectionChangedAsync(short sectionId)
        {
            SelectedSectionId = sectionId;
            if (SelectedSectionId <= 0) { return; }
            try
            {
                ShowParentSpinner = true;
                Parents = await ParentClient.GetParentsWithStudentsAsync(YearId, OfficeId, SelectedClassId, SelectedSectionId).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                ShowParentSpinner = false;
            }
        }
        /// <summary>
        /// Final step of the staff picker. StudentId must be set before calling
        /// SelectedUserChangedAsync, because that method matches and creates conversations by
        /// StudentId. A null selection only removes any uploaded draft attachment.
        /// </summary>
        private async Task SelectedParentWithStudentChangedAsync(DtoForParentWithStudent parentWithStudent)
        {
            ShowNewConversationSection = false;
            SelectedParentWithStudent = parentWithStudent;
            if (SelectedParentWithStudent == null)
            {
                if (!string.IsNullOrWhiteSpace(SendMessage.DocPath))
                {
                    await RemoveSelectedFile();
                }
                return;
            }
            StudentId = parentWithStudent.StudentId;
            await SelectedUserChangedAsync(parentWithStudent.ParentId).ConfigureAwait(false);
        }
        /// <summary>
        /// Highlights the open conversation's row with the palette's secondary colour, and other
        /// rows get no colour.
        /// </summary>
        private string SetRowColor(DtoForConversation conversation)
        {
            return conversation.ConversationId == CurrentConversation.ConversationId ? ScomsConfig.ColorPalette?.Secondary : string.Empty;
        }
        /// <summary>
        /// Toggles the new-conversation pickers and clears the class, section and parent choices.
        /// SelectedUserId is not reset here.
        /// </summary>
        private void OnNewConversationClicked()
        {
            SelectedClassId = 0;
            SelectedSectionId = 0;
            SelectedParentWithStudent = null;
            ShowNewConversationSection = !ShowNewConversationSection;
        }

        /// <summary>
        /// Only the Enter key sends, and nothing happens while DisableSendMsgBtn is set.
        /// SendMessageAsync still applies its own empty-draft check.
        /// </summary>
        private async Task OnMessageKeyDown(KeyboardEventArgs arg)
        {
            if (arg.Key == "Enter")
            {
                if (DisableSendMsgBtn) return;
                await SendMessageAsync().ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Every scroll event on the chat box calls the page function scrollChatBox with no
        /// arguments.
        /// </summary>
        private async Task OnChatBoxScrollAsync()
        {
            await JSRuntime.InvokeVoidAsync("scrollChatBox").ConfigureAwait(false);
        }
        /// <summary>
        /// Tests the lower-cased extension against a fixed list. For example, a path ending
        /// "Photo.PNG" gives ".png" and true, "notes.pdf" gives false, and a path with no extension
        /// gives an empty string and false.
        /// </summary>
        private bool IsImage(string path)
        {
            string[] imageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".svg" };

            var extension = System.IO.Path.GetExtension(path)?.ToLower();
            return imageExtensions.Contains(extension);
        }
        /// <summary>
        /// Returns the last path segment, used as the link text for non-image attachments.
        /// </summary>
        private string GetFileName(string path)
        {
            return System.IO.Path.GetFileName(path);
        }
        /// <summary>
        /// Second step of the staff picker: fills the section dropdown for the chosen class. Admins
        /// filter the master sections by ClassID. Other staff get their assigned sections, using
        /// the staff id from the stored auth response and ScomsConfig.UserYear.
        /// </summary>
        private async Task SelectedClassChangedAsync(short classId)
        {
            SelectedClassId = classId;
            try
            {
                ShowSectionSpinner = true;
                if (UserRoles.Contains("Orgn Admin"))
                {
                    TeacherAssignedSections = Sections.Where(x => x.ClassID == SelectedClassId).ToList();
                }
                else
                {
                    TeacherAssignedSections = await AssignmentClient.GetTeacherAssignedSectionAsync((short)AuthResponse?.EmployeeInfo?.StaffId, ScomsConfig.UserYear, SelectedClassId).ConfigureAwait(false);
                }
                
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                ShowSectionSpinner = false;
            }
        }

        /// <summary>
        /// While ShowSpinner is set, only the skeleton renders. Otherwise a single row holds the
        /// sidebar and message pane according to their flags. Each helper opens its own region, so
        /// sequence numbers inside it can restart at 0.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (ShowSpinner)
            {
                BuildLoadingSkeleton(builder, 0);
                return;
            }
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "row g-1");
            if (ShowMsgSidebar)
            {
                BuildConversationSidebar(builder, 3);
            }
            if (ShowMsgList)
            {
                BuildMessagePanel(builder, 4);
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Mobile devices get five full-width bars. Other devices get a sidebar column of six bars
        /// and a message column of mixed left and right placeholders. Loops reuse one sequence
        /// number per position, which the diff matches by order.
        /// </summary>
        private void BuildLoadingSkeleton(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            if (ScomsConfig.IsMobileDevice)
            {
                builder.OpenElement(0, "div");
                for (var i = 0; i < 5; i++)
                {
                    AddSkeleton(builder, 1, "mb-1", "100%", "50px");
                }
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "d-flex gap-2");
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "w-25");
                for (var i = 0; i < 6; i++)
                {
                    AddSkeleton(builder, 6, "mb-1", "100%", "50px");
                }
                builder.CloseElement();
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "w-75");
                AddMessageSkeletons(builder, 9, "150px");
                AddSkeleton(builder, 10, "mb-2", "150px", "30px");
                AddSkeleton(builder, 11, "mb-2", "150px", "30px");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseRegion();
        }

        /// <summary>
        /// Three left-aligned then three right-aligned placeholders, imitating received and sent
        /// messages.
        /// </summary>
        private static void AddMessageSkeletons(RenderTreeBuilder builder, int sequence, string width)
        {
            builder.OpenRegion(sequence);
            for (var i = 0; i < 3; i++)
            {
                AddSkeleton(builder, 0, "mb-2", width, "30px");
            }
            for (var i = 0; i < 3; i++)
            {
                AddSkeleton(builder, 1, "ms-auto mb-2 d-flex justify-content-end", width, "30px");
            }
            builder.CloseRegion();
        }

        /// <summary>
        /// Each placeholder gets its own region, so the fixed inner numbers 0 to 4 never clash with
        /// the caller's numbering.
        /// </summary>
        private static void AddSkeleton(RenderTreeBuilder builder, int sequence, string cssClass, string width, string height)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", cssClass);
            builder.OpenComponent<ScomsSkeleton>(2);
            builder.AddComponentParameter(3, "Width", width);
            builder.AddComponentParameter(4, "Height", height);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The header holds a title button, a new-message toggle and an archive button. The title
        /// shows a back arrow in archive view and a chat icon otherwise. The scrolling body puts
        /// the optional new-conversation pickers above the conversation list.
        /// </summary>
        private void BuildConversationSidebar(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md-4");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card rounded-3");
            builder.AddAttribute(4, "style", $"border-top: 2px solid {ScomsConfig.ColorPalette?.Primary} !important; ");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "card-header d-flex justify-content-between align-items-center p-2");
            builder.AddAttribute(7, "style", "height: 40px;");
            builder.OpenElement(8, "div");
            builder.OpenComponent<ScomsButton>(9);
            builder.AddComponentParameter(10, "ButtonClass", "bg-transparent");
            // This button calls RefreshConversationsAsync, so in archive view its back arrow
            // returns to the active list.
            builder.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshConversationsAsync));
            builder.AddComponentParameter(12, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(0, ShowBackBtn
                    ? "<i class=\"fa-solid fa-arrow-left\" style=\"font-size: 15px; margin-right: 4px;\"></i>"
                    : "<i class=\"fa-regular fa-message\" style=\"font-size: 15px; margin-right: 2px;\"></i>");
                content.OpenElement(1, "span");
                content.AddAttribute(2, "style", "font-size: 15px;");
                content.AddContent(3, SideBarTitle);
                content.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(13, "div");
            builder.OpenComponent<ScomsButton>(14);
            builder.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNewConversationClicked));
            builder.AddComponentParameter(16, "Title", "New Message");
            builder.AddComponentParameter(17, "ButtonClass", "border-0r text-primary");
            builder.AddComponentParameter(18, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, "<i class=\"fa fa-plus\"></i>")));
            builder.CloseComponent();
            builder.OpenComponent<ScomsButton>(19);
            builder.AddComponentParameter(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GetArchiveConversationsAsync));
            builder.AddComponentParameter(21, "Title", "Archive Messages");
            builder.AddComponentParameter(22, "ButtonClass", "border-0r");
            builder.AddComponentParameter(23, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, "<i class=\"fa-solid fa-box-archive\" style=\"font-size: 15px;\"></i>")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "card-body p-2");
            builder.AddAttribute(26, "style", $"height: {Height}; overflow-y: auto;");
            if (ShowNewConversationSection)
            {
                BuildNewConversationSection(builder, 27);
            }
            builder.OpenComponent<ScomsListViewComponent<DtoForConversation>>(28);
            builder.AddComponentParameter(29, "DataSource", Conversations);
            builder.AddComponentParameter(30, "SetRowColor", new Func<DtoForConversation, string>(SetRowColor));
            // Clicking a row calls OnConversationItemClickedAsync with that row's conversation.
            builder.AddComponentParameter(31, "OnListItemClick", EventCallback.Factory.Create<DtoForConversation>(this, OnConversationItemClickedAsync));
            builder.AddComponentParameter(32, "Template", new RenderFragment<DtoForConversation>(RenderConversationItem));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Parents pick a teacher from one dropdown. Staff go through class, then section, then
        /// parent and student. Each choice runs the loader that fills the next dropdown, and a
        /// skeleton stands in while that loader runs.
        /// </summary>
        private void BuildNewConversationSection(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            if (LoggedInUserType == UserType.Parent)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "d-flex justify-content-between gap-2 mb-1");
                builder.OpenComponent<ScomsDropdownList<int, DtoForCommunicateEemployee>>(2);
                builder.AddComponentParameter(3, "DataSource", CommunicateEmployees);
                builder.AddComponentParameter(4, "EnableFilter", true);
                builder.AddComponentParameter(5, "SelectedValue", SelectedUserId);
                // Choosing a teacher goes straight to SelectedUserChangedAsync, which finds or
                // creates the conversation.
                builder.AddComponentParameter(6, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, SelectedUserChangedAsync));
                builder.AddComponentParameter(7, "GetItemText", new Func<DtoForCommunicateEemployee, string>(item => item.DisplayName));
                builder.AddComponentParameter(8, "GetItemValue", new Func<DtoForCommunicateEemployee, int>(item => item.StaffId));
                builder.AddComponentParameter(9, "Placeholder", "Select Teacher");
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "d-flex justify-content-between gap-2 mb-1");
                builder.OpenComponent<ScomsDropdownList<short, DtoForStudentClasses>>(12);
                builder.AddComponentParameter(13, "DataSource", TeacherAssignedClasses);
                builder.AddComponentParameter(14, "EnableFilter", true);
                builder.AddComponentParameter(15, "SelectedValue", SelectedClassId);
                builder.AddComponentParameter(16, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, SelectedClassChangedAsync));
                builder.AddComponentParameter(17, "GetItemText", new Func<DtoForStudentClasses, string>(item => item.ClassName));
                builder.AddComponentParameter(18, "GetItemValue", new Func<DtoForStudentClasses, short>(item => item.ClassId));
                builder.AddComponentParameter(19, "Placeholder", "Select Class");
                builder.CloseComponent();
                if (ShowSectionSpinner)
                {
                    builder.OpenComponent<ScomsSkeleton>(20);
                    builder.AddComponentParameter(21, "Height", "30px");
                    builder.AddComponentParameter(22, "Width", "100%");
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<ScomsDropdownList<short, DtoForStudentSection>>(23);
                    builder.AddComponentParameter(24, "DataSource", TeacherAssignedSections);
                    builder.AddComponentParameter(25, "EnableFilter", true);
                    builder.AddComponentParameter(26, "SelectedValue", SelectedSectionId);
                    builder.AddComponentParameter(27, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, SelectedSectionChangedAsync));
                    builder.AddComponentParameter(28, "GetItemText", new Func<DtoForStudentSection, string>(item => item.SectionName));
                    builder.AddComponentParameter(29, "GetItemValue", new Func<DtoForStudentSection, short>(item => item.SectionID));
                    builder.AddComponentParameter(30, "Placeholder", "Select section");
                    builder.CloseComponent();
                }
                builder.CloseElement();
                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "mb-1");
                if (ShowParentSpinner)
                {
                    builder.OpenComponent<ScomsSkeleton>(33);
                    builder.AddComponentParameter(34, "Height", "30px");
                    builder.AddComponentParameter(35, "Width", "100%");
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<ScomsDropdownList<DtoForParentWithStudent, DtoForParentWithStudent>>(36);
                    builder.AddComponentParameter(37, "DataSource", Parents);
                    builder.AddComponentParameter(38, "EnableFilter", true);
                    builder.AddComponentParameter(39, "SelectedValue", SelectedParentWithStudent);
                    builder.AddComponentParameter(40, "SelectedValueChanged", EventCallback.Factory.Create<DtoForParentWithStudent>(this, SelectedParentWithStudentChangedAsync));
                    builder.AddComponentParameter(41, "GetItemText", new Func<DtoForParentWithStudent, string>(item => item.StudentName));
                    // The whole item is the value, so the handler receives both ParentId and
                    // StudentId.
                    builder.AddComponentParameter(42, "GetItemValue", new Func<DtoForParentWithStudent, DtoForParentWithStudent>(item => item));
                    builder.AddComponentParameter(43, "Placeholder", "Select Student/Parent");
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds one sidebar row. A parent sees the counterpart's Name and an employee photo,
        /// while staff see ReferenceName and a student photo. The row is bold until the viewed flag
        /// for the user's side is true. That flag is IsSenderView when the user started the chat
        /// and IsReceiverView otherwise.
        /// </summary>
        private RenderFragment RenderConversationItem(DtoForConversation context) => builder =>
        {
            var isParent = LoggedInUserType == UserType.Parent;
            var pictureBaseUrl = isParent ? ScomsConfig.EmployeeProfilePictureBaseUrl : ScomsConfig.StudentProfilePictureBaseUrl;
            var title = isParent ? context?.Name : context?.ReferenceName;
            var isSender = context?.SenderId == LoggedInId && context?.SenderType == LoggedInUserType;
            var isViewed = isSender ? context.IsSenderView : context.IsReceiverView;
            var fontWeight = isViewed ? "normal;" : "bold;";
            var lastContent = GetLastContentPreview(context);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex align-items-center gap-2");
            builder.OpenElement(2, "div");
            AddPersona(builder, 3, "35px", "14px", GetPhotoUrl(pictureBaseUrl, context?.Photo), GetInitial(title));
            builder.CloseElement();
            builder.OpenElement(4, "div");
            if (isSender)
            {
                builder.AddAttribute(5, "class", "d-flex justify-content-between align-items-center gap-2 flex-grow-1");
            }
            else
            {
                builder.AddAttribute(6, "class", "d-flex justify-content-between gap-2");
                builder.AddAttribute(7, "style", "height: 35px;  width: 100%;");
            }
            builder.OpenElement(8, "div");
            if (isSender)
            {
                builder.AddAttribute(9, "class", "flex-grow-1");
            }
            builder.OpenElement(10, "p");
            builder.AddAttribute(11, "style", $"font-weight: {fontWeight}");
            builder.AddContent(12, title);
            builder.CloseElement();
            builder.OpenElement(13, "p");
            builder.AddAttribute(14, "style", $"font-weight: {fontWeight} font-size: 8px;");
            // Previews over 20 characters are shortened by StringHelper.CustomTextLingth, and
            // shorter ones are wrapped in a span unchanged.
            if (lastContent.Length > 20)
            {
                builder.AddContent(15, StringHelper.CustomTextLingth(lastContent, 20));
            }
            else
            {
                builder.OpenElement(16, "span");
                builder.AddContent(17, lastContent);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(18, "p");
            builder.AddAttribute(19, "style", $"font-weight: {fontWeight} display: block !important; word-wrap: break-word !important; white-space: normal !important;");
            // The last message time is shown through the NepDate ToNepaliDate extension.
            builder.AddContent(20, context?.LastMessageAt.ToNepaliDate());
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        };

        /// <summary>
        /// LastContent may hold an uploaded file's URL rather than text. Storage URLs become a
        /// fixed label by extension, so one ending ".jpg" shows the image label and one ending
        /// ".pdf" the file label. Plain text passes through, and empty or missing text gives an
        /// empty string.
        /// </summary>
        private string GetLastContentPreview(DtoForConversation conversation)
        {
            if (string.IsNullOrWhiteSpace(conversation?.LastContent)) return string.Empty;
            var isUploadedFile = conversation.LastContent.StartsWith("https://media-storage.example", StringComparison.OrdinalIgnoreCase);
            if (isUploadedFile && IsImage(conversation.LastContent)) return "Image is transfered";
            if (isUploadedFile) return "File is transfered";
            return conversation.LastContent;
        }

        private static void AddPersona(RenderTreeBuilder builder, int sequence, string size, string fontSize, string imageUrl, string initials)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<ScomsPersona>(0);
            builder.AddComponentParameter(1, "Size", size);
            builder.AddComponentParameter(2, "FontSize", fontSize);
            builder.AddComponentParameter(3, "ImageUrl", imageUrl);
            builder.AddComponentParameter(4, "Initials", initials);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// A missing photo gives an empty URL instead of the bare base URL. Otherwise the base is
        /// simply concatenated with the file name.
        /// </summary>
        private static string GetPhotoUrl(string baseUrl, string photo)
        {
            return string.IsNullOrWhiteSpace(photo) ? string.Empty : baseUrl + photo;
        }

        /// <summary>
        /// First character of the name, or empty when there is no name.
        /// </summary>
        private static string GetInitial(string name)
        {
            return string.IsNullOrWhiteSpace(name) ? string.Empty : name.Substring(0, 1);
        }

        /// <summary>
        /// Stacks header, chat box and footer in one card. Each part gets its own region so their
        /// numbering stays independent.
        /// </summary>
        private void BuildMessagePanel(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md-8");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card");
            builder.AddAttribute(4, "style", $"border-top: 2px solid {ScomsConfig.ColorPalette?.Primary} !important;");
            BuildMessageHeader(builder, 5);
            BuildChatBox(builder, 6);
            BuildMessageFooter(builder, 7);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Shows the back arrow only when ShowMsgBackBtn is set, plus a refresh button, the
        /// counterpart's avatar and title, and a badge naming the other linked person. Parents see
        /// the student's ReferenceName and staff see the parent's Name.
        /// </summary>
        private void BuildMessageHeader(RenderTreeBuilder builder, int sequence)
        {
            var isParent = LoggedInUserType == UserType.Parent;
            var title = isParent ? CurrentConversation?.Name : CurrentConversation?.ReferenceName;
            var pictureBaseUrl = isParent ? ScomsConfig.EmployeeProfilePictureBaseUrl : ScomsConfig.StudentProfilePictureBaseUrl;

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card-header d-flex justify-content-between align-items-center gap-1 p-1");
            builder.AddAttribute(2, "style", "height: 40px;");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "d-flex align-items-center gap-2");
            if (ShowMsgBackBtn)
            {
                builder.OpenComponent<ScomsButton>(5);
                builder.AddComponentParameter(6, "ButtonClass", "border-0 p-0 m-0 px-1");
                builder.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnMsgBackBtnClicked));
                builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, "<i class=\"fa-solid fa-arrow-left\"></i>")));
                builder.CloseComponent();
            }
            builder.OpenComponent<ScomsButton>(9);
            builder.AddComponentParameter(10, "Title", "Refresh Messages");
            builder.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshMessagesAndScrollDownAsync));
            builder.AddComponentParameter(12, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, "<i class=\"fa fa-refresh\"></i>")));
            builder.CloseComponent();
            AddPersona(builder, 13, "25px", "12px", GetPhotoUrl(pictureBaseUrl, CurrentConversation?.Photo), GetInitial(title));
            builder.OpenElement(14, "span");
            builder.AddContent(15, title);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(16, "div");
            builder.OpenElement(17, "span");
            builder.AddAttribute(18, "class", "badge bg-primary");
            builder.AddContent(19, isParent ? "Student: " : "Parent: ");
            builder.AddContent(20, isParent ? CurrentConversation?.ReferenceName : CurrentConversation?.Name);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The element id "chatbox" is the target of every ScrollToBottomAsync call in this
        /// component. The captured reference is what DisposeAsync passes to disposeScrollListener.
        /// </summary>
        private void BuildChatBox(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card-body p-2 overflow-auto");
            builder.AddAttribute(2, "id", "chatbox");
            builder.AddAttribute(3, "onscroll", EventCallback.Factory.Create<EventArgs>(this, OnChatBoxScrollAsync));
            builder.AddAttribute(4, "style", $"scroll-behavior: auto; height: calc({Height} - 40px); overflow-y: auto;");
            builder.AddElementReferenceCapture(5, value => MessageBoxRef = value);
            if (ShowMessageSpinner)
            {
                AddMessageSkeletons(builder, 6, "100px");
            }
            else
            {
                foreach (var message in Messages)
                {
                    // Each message is wrapped in the same region number, so the builders below can
                    // use fixed numbers on every pass.
                    builder.OpenRegion(7);
                    // A message counts as sent only when both the sender id and the sender type
                    // match the logged-in user, because a parent and a staff member can share a
                    // numeric id.
                    if (message?.MsgSenderId == LoggedInId && message.MsgSenderType == LoggedInUserType)
                    {
                        BuildSentMessage(builder, message);
                    }
                    else
                    {
                        BuildReceivedMessage(builder, message);
                    }
                    builder.CloseRegion();
                }
            }
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders the text part and the attachment part of the user's own message in separate
        /// regions. A default delete type shows a hover row, and everyone-deleted shows a "You
        /// unsent" notice. Deleted-for-me matches neither, so nothing is drawn for it.
        /// </summary>
        private void BuildSentMessage(RenderTreeBuilder builder, DtoForMessage message)
        {
            builder.OpenRegion(0);
            if (!string.IsNullOrWhiteSpace(message.Content))
            {
                if (message.MessageDeleteType == default)
                {
                    OpenSentMessageRow(builder, message.MessageId);
                    builder.OpenElement(5, "div");
                    builder.AddAttribute(6, "style", "width: 40px;height: 40px;");
                    // The unsend menu appears only for the hovered message, and only once it has a
                    // server id.
                    if (message.MessageId == MessageIdForToggle && message.MessageId > 0)
                    {
                        AddUnsendMenu(builder, 7, message.MessageId, "dropdown ms-auto align-items-center", "btn btn-secondary dropdown bg-transparent text-black border border-0");
                    }
                    builder.CloseElement();
                    // There are three states. Saved and not sending gives a plain bubble. Unsaved
                    // and sending gives the bubble with "Sending...". Unsaved and not sending
                    // gives a warning icon and "Not delivered".
                    if (message.MessageId > 0 && !message.IsSending)
                    {
                        AddSentBubble(builder, 8, message.Content, false);
                    }
                    else if (message.MessageId <= 0)
                    {
                        builder.OpenElement(9, "div");
                        builder.AddAttribute(10, "class", "d-flex flex-column");
                        AddSentBubble(builder, 11, message.Content, !message.IsSending);
                        AddDeliveryStatus(builder, 12, message.IsSending ? "Sending..." : "Not delivered");
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                if (message.MessageDeleteType == MessageDeleteType.MessageDeletedForEveryOne)
                {
                    builder.AddMarkupContent(13, "<div class=\"text-end ms-auto p-2 d-flex justify-content-end align-items-center gap-2\"><div class=\"p-2 rounded-3 border border-dark\" style=\"display: inline-block; font-style: italic;\"><p>You unsent a message</p></div></div>");
                }
            }
            builder.CloseRegion();

            builder.OpenRegion(1);
            if (!string.IsNullOrWhiteSpace(message.DocPath))
            {
                // Attachments appear only after the server assigns an id, so a file being sent is
                // not shown until the send succeeds.
                if (message.MessageDeleteType == default && message.MessageId > 0)
                {
                    OpenSentMessageRow(builder, message.MessageId);
                    // When the message also has text, the text row already carries the menu. Only
                    // attachment-only messages get a menu here.
                    if (message.MessageId == MessageIdForToggle && string.IsNullOrWhiteSpace(message.Content))
                    {
                        AddUnsendMenu(builder, 5, message.MessageId, "dropdown ms-auto", "btn btn-secondary dropdown bg-transparent align-items-center text-black border border-0");
                    }
                    if (!message.IsSending)
                    {
                        builder.OpenElement(6, "div");
                        builder.AddAttribute(7, "class", "ms-auto");
                        builder.AddAttribute(8, "style", "display: inline-block;");
                        AddAttachment(builder, 9, message.DocPath, "Image");
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                if (message.MessageDeleteType == MessageDeleteType.MessageDeletedForEveryOne)
                {
                    builder.AddMarkupContent(10, "<div class=\"text-end ms-auto p-2 d-flex justify-content-end align-item-center gap-2\"><div class=\"p-2 rounded-3 border border-dark\" style=\"display: inline-block; font-style: italic;\"><p>You unsent a file</p></div></div>");
                }
            }
            builder.CloseRegion();
        }

        /// <summary>
        /// Opens the row div and leaves it open, so every caller must close it. The hover handlers
        /// set and clear MessageIdForToggle, which decides where the unsend menu appears.
        /// </summary>
        private void OpenSentMessageRow(RenderTreeBuilder builder, int messageId)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "text-end ms-auto p-2 d-flex justify-content-end align-items-center gap-2");
            builder.AddAttribute(2, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnMouseIn(messageId)));
            builder.AddAttribute(3, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseLeave));
            builder.AddAttribute(4, "style", "width: 300px;");
        }

        /// <summary>
        /// The toggle button is raw markup using the data-bs-toggle attribute for the dropdown.
        /// Each item captures messageId for its unsend handler.
        /// </summary>
        private void AddUnsendMenu(RenderTreeBuilder builder, int sequence, int messageId, string menuClass, string buttonClass)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", menuClass);
            builder.AddMarkupContent(2, $"<button class=\"{buttonClass}\" type=\"button\" data-bs-toggle=\"dropdown\" aria-expanded=\"false\"><i class=\"fa-solid fa-ellipsis-vertical\"></i></button>");
            builder.OpenElement(3, "ul");
            builder.AddAttribute(4, "class", "dropdown-menu");
            builder.OpenElement(5, "li");
            builder.OpenElement(6, "a");
            builder.AddAttribute(7, "class", "dropdown-item");
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MsgUnsendForMeAsync(messageId)));
            builder.AddAttribute(9, "style", "cursor: pointer;");
            builder.AddContent(10, "Unsend for me");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(11, "li");
            builder.OpenElement(12, "a");
            builder.AddAttribute(13, "class", "dropdown-item");
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MsgUnsendForAllAsync(messageId)));
            builder.AddAttribute(15, "style", "cursor: pointer;");
            builder.AddContent(16, "Unsend for everyone");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// When showWarning is set, a warning icon appears before the text. Only the undelivered
        /// state passes true.
        /// </summary>
        private static void AddSentBubble(RenderTreeBuilder builder, int sequence, string content, bool showWarning)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "p-2 rounded-3 text-wrap");
            builder.AddAttribute(2, "style", $"display: inline-block; background-color: {ScomsConfig.ColorPalette?.Secondary};");
            builder.OpenElement(3, "p");
            builder.AddAttribute(4, "style", MessageTextStyle);
            if (showWarning)
            {
                builder.AddMarkupContent(5, "<i class=\"fa-solid fa-triangle-exclamation text-warning \"></i> ");
            }
            builder.AddContent(6, content);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The status is placed into raw markup, and the shown callers pass only fixed strings.
        /// </summary>
        private static void AddDeliveryStatus(RenderTreeBuilder builder, int sequence, string status)
        {
            builder.AddMarkupContent(sequence, $"<div><p style=\"font-size: 10px !important;\">{status}</p></div>");
        }

        /// <summary>
        /// Images render inline at 200px wide. Any other file becomes a link that opens in a new
        /// tab and shows its file name.
        /// </summary>
        private void AddAttachment(RenderTreeBuilder builder, int sequence, string docPath, string altText)
        {
            builder.OpenRegion(sequence);
            if (IsImage(docPath))
            {
                builder.OpenElement(0, "img");
                builder.AddAttribute(1, "src", docPath);
                builder.AddAttribute(2, "class", "rounded-2");
                builder.AddAttribute(3, "alt", altText);
                builder.AddAttribute(4, "style", "height: auto; width: 200px;");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(5, "a");
                builder.AddAttribute(6, "href", docPath);
                builder.AddAttribute(7, "target", "_blank");
                builder.AddAttribute(8, "class", "text-decoration-none");
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "d-flex align-items-center border rounded p-2");
                builder.AddMarkupContent(11, "<i class=\"fas fa-file-alt me-2\"></i>");
                builder.OpenElement(12, "span");
                builder.AddContent(13, GetFileName(docPath));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseRegion();
        }

        /// <summary>
        /// Received messages show their content when the delete type is default or deleted-for-me.
        /// Everyone-deleted content is replaced by the sender's name and an unsent notice. Text and
        /// attachment are checked independently, so one message can produce both.
        /// </summary>
        private void BuildReceivedMessage(RenderTreeBuilder builder, DtoForMessage message)
        {
            if (!string.IsNullOrWhiteSpace(message?.Content))
            {
                if (message.MessageDeleteType == default || message.MessageDeleteType == MessageDeleteType.MessageDeletedForMe)
                {
                    builder.OpenElement(0, "div");
                    builder.AddAttribute(1, "class", "mb-2");
                    builder.AddAttribute(2, "style", " max-width: 40%;");
                    builder.OpenElement(3, "div");
                    builder.AddAttribute(4, "class", "p-2 rounded-3 text-wrap");
                    builder.AddAttribute(5, "style", "display: inline-block; background-color: #E8E5EC;");
                    builder.OpenElement(6, "p");
                    builder.AddAttribute(7, "style", MessageTextStyle);
                    builder.AddContent(8, message.Content);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                if (message.MessageDeleteType == MessageDeleteType.MessageDeletedForEveryOne)
                {
                    AddUnsentNotice(builder, 9, message.MsgSenderName, " unsent a message");
                }
            }
            if (!string.IsNullOrWhiteSpace(message?.DocPath))
            {
                if (message.MessageDeleteType == default || message.MessageDeleteType == MessageDeleteType.MessageDeletedForMe)
                {
                    builder.OpenElement(10, "div");
                    builder.AddAttribute(11, "class", "mb-2");
                    builder.AddAttribute(12, "style", "max-width:30%;");
                    AddAttachment(builder, 13, message.DocPath, string.Empty);
                    builder.CloseElement();
                }
                if (message.MessageDeleteType == MessageDeleteType.MessageDeletedForEveryOne)
                {
                    AddUnsentNotice(builder, 14, message.MsgSenderName, " unsent a file");
                }
            }
        }

        /// <summary>
        /// The paragraph is the sender's name followed directly by the notice text, which begins
        /// with a space.
        /// </summary>
        private static void AddUnsentNotice(RenderTreeBuilder builder, int sequence, string senderName, string notice)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mb-2");
            builder.AddAttribute(2, "style", " max-width: 40%;");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "p-2 rounded-3 border border-dark");
            builder.AddAttribute(5, "style", "display: inline-block; font-style: italic;");
            builder.OpenElement(6, "p");
            builder.AddContent(7, senderName);
            builder.AddContent(8, notice);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The footer holds the file picker with its optional preview, a text box bound to
        /// SendMessage.Content, and the send button. The button shows a spinner while
        /// ShowSendMsgSpinner is set.
        /// </summary>
        private void BuildMessageFooter(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card-footer p-1");
            builder.AddAttribute(2, "style", "height: 40px;");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "d-flex align-items-center gap-2");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-flex");
            builder.OpenComponent<ScomsFileUpload<IReadOnlyList<IBrowserFile>>>(7);
            builder.AddComponentParameter(8, "OnFilesChanged", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, FileUploadAsync));
            builder.AddComponentParameter(9, "Accept", "*");
            builder.AddComponentParameter(10, "AppendMultipleFiles", true);
            builder.AddComponentParameter(11, "UploadButtonText", string.Empty);
            builder.CloseComponent();
            if (ShowImagePreview)
            {
                BuildAttachmentPreview(builder, 12);
            }
            builder.CloseElement();
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "flex-grow-1");
            builder.OpenComponent<ScomsTextBox>(15);
            builder.AddComponentParameter(16, "Placeholder", "Type your message...");
            builder.AddComponentParameter(17, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnMessageKeyDown));
            builder.AddComponentParameter(18, "Width", "100%");
            builder.AddComponentParameter(19, "Value", SendMessage.Content);
            // Each change writes straight into the current draft. After a send the draft object is
            // new, so the box reads empty.
            builder.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SendMessage.Content = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(21, "div");
            builder.OpenComponent<ScomsButton>(22);
            builder.AddComponentParameter(23, "ButtonClass", "btn-primary");
            // The button is enabled when there is text or any attachment path, unless
            // DisableSendMsgBtn is set.
            builder.AddComponentParameter(24, "IsDisabled", (string.IsNullOrWhiteSpace(SendMessage?.Content) && string.IsNullOrWhiteSpace(SendMessage?.DocPath)) || DisableSendMsgBtn);
            builder.AddComponentParameter(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SendMessageAsync));
            builder.AddComponentParameter(26, "ChildContent", (RenderFragment)(content =>
            {
                if (ShowSendMsgSpinner)
                {
                    content.OpenComponent<ScomsSpinner>(0);
                    content.AddComponentParameter(1, "LoaderWidth", "3px");
                    content.AddComponentParameter(2, "Size", "20px");
                    content.CloseComponent();
                }
                else
                {
                    content.AddMarkupContent(3, "<i class=\"fa-solid fa-paper-plane\"></i>");
                }
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The remove button calls RemoveSelectedFile. While uploading, a spinner fills the box.
        /// Afterwards an image path shows a popup thumbnail, and any other path shows a file icon
        /// linking to the upload.
        /// </summary>
        private void BuildAttachmentPreview(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card position-relative");
            builder.AddAttribute(2, "style", "width: 50px;");
            builder.OpenComponent<ScomsButton>(3);
            builder.AddComponentParameter(4, "ButtonClass", "position-absolute text-white");
            builder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveSelectedFile));
            builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, "<i class=\"fa-solid fa-xmark\" style=\"color: cadetblue;\"></i>")));
            builder.CloseComponent();
            if (ShowFileUploadSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(7);
                builder.AddComponentParameter(8, "Size", "20px");
                builder.CloseComponent();
            }
            else if (IsImage(SendMessage.DocPath))
            {
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "style", "height: 100%; width: 100%; overflow: hidden;");
                builder.OpenComponent<ImagePopup>(11);
                builder.AddComponentParameter(12, "ImageHeight", "auto");
                builder.AddComponentParameter(13, "ImageWidth", "100%");
                builder.AddComponentParameter(14, "ImageRadius", "10%");
                builder.AddComponentParameter(15, "ImageUrl", SendMessage.DocPath);
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(16, "a");
                builder.AddAttribute(17, "href", SendMessage.DocPath);
                builder.AddAttribute(18, "target", "_blank");
                builder.AddAttribute(19, "class", "text-decoration-none");
                builder.AddAttribute(20, "style", "width: 100%; height: auto; overflow: hidden;");
                builder.AddMarkupContent(21, "<div class=\"d-flex justify-content-center align-items-center border rounded p-2\"><i class=\"fas fa-file-alt me-2\"></i></div>");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
