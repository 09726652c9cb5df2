/*
 * Code-behind for a Blazor student profile page. On initialization it settles the student id,
 * reads office, year and organization data from browser local storage, and then loads the student
 * record; when the URL carries a TXNID query parameter, it validates that online payment at the
 * same time. The loaded record feeds the barcode, the PDF header info and the profile picture URL.
 * Event handlers toggle the Show* flags that drive the dialogs and spinners, update student status
 * and reload, upload or capture a new photo, and load parents for the merge flow.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Tenant;
using CYRODEX.Shared.Payment.ConnectIps;
using CYRODEX.UI.Components.Interface;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.ScreenShare;
using Allevik.Scoms.Shared.Services;
using System.Net.Http.Headers;
using System.Text.Json;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;
namespace Allevik.Scoms.Students.Components.StudentProfile;

public partial class StudentProfileComponent : ComponentBase, IAsyncDisposable
{
    [Inject]
    public IScreenShareService ScreenShareService { get; set; }

    [Inject]
    public BarCodeService BarCodeService { get; set; }

    [Inject]
    public ITemplateDesignClient TemplateClient { get; set; }

    [Inject]
    public ITransactionClient TransactionClient { get; set; }

    [Inject]
    public IPaymentClient PaymentClient { get; set; }

    [Inject]
    public DynamicLayoutStateHandler DynamicLayoutStateHandler { get; set; }

    [Inject]
    public IPaymentQrGenerator PaymentQrGenerator { get; set; }

    [Inject]
    public IMasterDataService MasterDataService { get; set; }

    [Inject]
    public IParentClient ParentClient { get; set; }
    [Inject]
    public IPreviewer Previewer { get; set; }

    [Inject]
    public IJSRuntime JSRuntime { get; set; }

    [Inject]
    public ILocalStorageService LocalStorageService { get; set; }

    [Inject]
    public NavigationManager NavigationManager { get; set; }

    [Inject]
    public IStudentInfoesClient StudentInfoesClient { get; set; }

    [Inject]
    public IToastService ToastService { get; set; }

    [Inject]
    public IReligionClient ReligionClient { get; set; }

    [Inject]
    public ITenantService TenantService { get; set; }

    /// <summary>
    /// Both this property and StateContainerService below are injected with the
    /// StateContainerService type, and the methods in this file read and write ids only through
    /// ContainerService.
    /// </summary>
    [Inject]
    public StateContainerService ContainerService { get; set; }

    [Inject]
    public IStorageClient StorageClient { get; set; }

    [Inject]
    public StateContainerService StateContainerService { get; set; }

    [Inject]
    public IBillingClient BillingClient { get; set; }

    [Inject]
    public IBusRouteStopClient BusRouteStopClient { get; set; }


    #region - [Parameter] -
    /// <summary>
    /// Student whose profile is shown. It may be replaced by the stored "studentId" value during
    /// initialization, and a value of 0 sends the browser back through history.
    /// </summary>
    [Parameter]
    public int Id { get; set; }

    [Parameter]
    public string ApplicationUrl { get; set; }

    [Parameter]
    public string MenuUrl { get; set; }

    /// <summary>
    /// When true, a non-blank "studentId" value from ContainerService overrides the Id parameter.
    /// </summary>
    [Parameter]
    public bool IdFromLocalStorage { get; set; }

    [Parameter]
    public bool ForParentProfile { get; set; }
    #endregion - [Parameter] -

    #region - [Public Proporties] -
    public bool ShowSpinner { get; set; }

    public short OfficeId { get; set; }

    public short YearId { get; set; }

    /// <summary>
    /// RefreshStudentTransaction assigns a fresh GUID here each time page 1 is selected, so the
    /// value differs on every such selection.
    /// </summary>
    public string StudentTransactionRefreshKey { get; set; }

    public DtoForLastBilledMonth LastBilledMonth { get; set; }

    public List<DtoForUpCommingBilledMonth> Months { get; set; }

    public bool ShowMonthResetDialog { get; set; }

    public short SelectedMonthId { get; set; }

    public DtoForOfficeDetail OfficeDetail { get; set; }

    public bool ShowEditFormDialog { get; set; }

    public bool ShowStudentUpgradeDialog { get; set; }

    public bool ShowParentMergeDialog { get; set; }

    public bool ShowParentMergeConfirmationDialog { get; set; }

    public bool DisableParentMergeConfirmationDialogPrimaryBtn { get; set; }

    public string ParentMergeConfirmationDialogPrimaryBtnText { get; set; }

    public DtosForOrgnAuthResponse AuthResponse { get; set; }
    /// <summary>
    /// Built once after loading, from StudentMain and the first entry of StudentDetails.
    /// </summary>
    public StudentInfoDto PdfStudentInfo { get; set; }

    public List<DtoForSubMenus> SubMenus { get; set; }
    /// <summary>
    /// Photo path as loaded at initialization, with no base URL. After a successful upload it is
    /// handed to DeleteStudentOldImagesAsync.
    /// </summary>
    public string ExistingProfilePicture { get; set; }
    public bool ShowProfilePictureSpinner { get; set; }
    public bool ShowMonthResetSpinner { get; set; }
    public bool IsMobileDevice { get; set; }
    public DtoForParentMerge ParentMerge { get; set; }
    public List<DtoForParentDashboard> Parents { get; set; }
    public bool ShowMergeParentSpinner { get; set; }
    public bool ShowDestinationParentSpinner { get; set; }
    public bool ShowDeleteParentSpinner { get; set; }
    public DtoForParentProfile DestinationParent { get; set; }
    public DtoForParentProfile ParentToDelete { get; set; }
    public bool ShowDestinationParentDetails { get; set; }
    public bool ShowDeleteParentDetails { get; set; }
    /// <summary>
    /// Assigned only through OnBalanceAmountRefresh.
    /// </summary>
    public double Balance { get; set; }

    #endregion

    #region - [Private Properties] -
    /// <summary>
    /// The sub menu whose Key is "settings", or null when SubMenus has none or is null.
    /// </summary>
    private DtoForSubMenus SettingsSubMenu { get; set; }
    #endregion

    #region - [Sms Properties] -
    public bool ShowSmsEntryDialog { get; set; }
    public string SmsDialogTitle { get; set; }
    #endregion - [Sms Properties] -

    #region - [Barcode properties] -
    public string BarCode { get; set; }
    public bool DisableBarCodeBtn { get; set; }
    #endregion

    #region - [StudentPayment Properties] -
    public bool ShowPaymentSpinner { get; set; }
    #endregion - [StudentPayment Properties] -

    #region - [Sibling Facility] -
    public bool ShowGenerateProfileSpinner { get; set; }
    #endregion - [Sibling Facility] -


    public ChangeParentComponent ChangeParentComponentRef { get; set; }

    public DtoForStudentMain StudentMain { get; set; }
    public List<DtoForStudentDetail> StudentDetails { get; set; }
    public DtoForUpdateStudentStatus UpdateStudentStatus { get; set; }
    public bool ShowUpdateStatusDialog { get; set; }
    public bool ShowMenuLabel { get; set; }
    /// <summary>
    /// Full image URL, made from ScomsConfig.StudentProfilePictureBaseUrl plus StudentMain.Photo,
    /// or an empty string when there is no photo.
    /// </summary>
    public string ProfilePicture { get; set; }
    public bool EnableCropping { get; set; }
    public string BarCodeBtnText { get; set; } = "Barcode";
    /// <summary>
    /// OpenSmsDialog clears this list and adds one number, so it holds a single recipient for the
    /// dialog.
    /// </summary>
    public List<string> PhoneNumbers { get; set; } = [];

    #region - [Lifecycle Methods] -
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;

            if (IdFromLocalStorage)
            {
                // The state container stores ids as strings, so the value is parsed below.
                var localStudentId = await ContainerService.GetValueAsync("studentId").ConfigureAwait(false);

                // A blank value keeps the parameter, and "42" gives Id 42. Non-numeric text makes
                // int.Parse throw FormatException, which the general catch shows as a toast.
                Id = string.IsNullOrWhiteSpace(localStudentId) ? Id : int.Parse(localStudentId);
            }

            if (Id == 0)
            {
                await GoBackAsync().ConfigureAwait(false);
            }

            // Both segments get a leading "/", so MenuUrl "profile" is passed as "/profile".
            SubMenus = MenuService.GetSubMenus($"/{ApplicationUrl}", $"/{MenuUrl}");
            SettingsSubMenu = SubMenus?.FirstOrDefault(x => x.Key == "settings");
            // Calls a global JavaScript function named isMobileDevice. If it is not defined, the
            // call throws a JSException, which the general catch reports.
            IsMobileDevice = await JSRuntime.InvokeAsync<bool>("isMobileDevice").ConfigureAwait(false);
            OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
            OfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);
            YearId = await LocalStorageService.GetItemAsync<short>("userYear").ConfigureAwait(false);
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

            DynamicLayoutStateHandler.CollapseMenu();
            // A TXNID query parameter marks a payment transaction to validate before the profile
            // settles.
            var transactionId = new Uri(NavigationManager.Uri).GetQueryParameter("TXNID");

            // Payment validation and the student load run at the same time, and WhenAll waits for
            // both. LoadStudentData catches its own exceptions, so its failures never reach the
            // catches here.
            List<Task> tasks = [];

            if (!string.IsNullOrWhiteSpace(transactionId))
            {
                tasks.Add(OnlinePaymentSubmitAsync(transactionId));
            }

            tasks.Add(LoadStudentData());

            await Task.WhenAll(tasks).ConfigureAwait(false);

            // The name joins first and last name with one space. Class, section and roll number
            // come from the first detail entry, and the roll number falls back to 0 when there are
            // no details.
            PdfStudentInfo = new()
            {
                Id = StudentMain.StudentID,
                StudentName = StudentMain?.FirstName +" "+ StudentMain?.LastName,
                ClassName = StudentDetails?.FirstOrDefault()?.ClassName,
                SectionName = StudentDetails?.FirstOrDefault()?.SectionName,
                RollNo = StudentDetails?.FirstOrDefault()?.RollNo ?? default
            };

            // The return value is ignored; the call is made for its side effect of setting
            // ProfilePicture.
            GetProfilePictureUrl();
            ExistingProfilePicture = StudentMain?.Photo;
        }
        catch (HttpRequestException ex)
        {
            // The shared helper handles HTTP failures and every other exception is shown as a
            // toast. In both cases the page stays and the finally block clears the spinner.
            HandleException.HttpRequestException(ex, ToastService);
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

    #endregion - [Lifecycle Methods] -

    #region - [Api Call Methods] -
    /// <summary>
    /// Fetches the student record with its nested details, used both at initialization and after a
    /// status update. A barcode is generated only when UniqueIdentity is not blank, using fixed bar
    /// dimensions and no printed text. Any failure shows a message and navigates to "/students".
    /// </summary>
    private async Task LoadStudentData()
    {
        try
        {
            StudentMain = await StudentInfoesClient.GetStudentInfoAsync(Id).ConfigureAwait(false);
            StudentDetails = StudentMain.StudentDetails;
            if (!string.IsNullOrWhiteSpace(StudentMain?.UniqueIdentity))
            {
                BarCode = await BarCodeService.GenerateBarCodeAsync(new() { Value = StudentMain?.UniqueIdentity, DisplayValue = false, Height = 70, Width = 3 });
            }
            // A null list makes the left side null, so "?? true" applies; an empty list gives
            // !false. Either way the error toast is shown.
            if (!StudentDetails?.Any() ?? true)
            {
                ToastService.ShowError("Student details of current student not found!");
            }
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
            NavigationManager.NavigateTo("/students");
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
            NavigationManager.NavigateTo("/students");
        }
    }

    #endregion - [Api Call Methods] -

    #region - [Events] -

    private void OnEditBtnClicked()
    {
        ShowEditFormDialog = true;
    }

    private void OnUpgradeBtnClicked()
    {
        ShowStudentUpgradeDialog = true;
    }

    /// <summary>
    /// Navigates with the browser's own history rather than NavigationManager, so the previous page
    /// is whatever the user came from.
    /// </summary>
    private async Task GoBackAsync()
    {
        await JSRuntime.InvokeVoidAsync("history.back").ConfigureAwait(false);
    }

    /// <summary>
    /// Prepares the status dialog from the first detail entry's year, active flag and reason, the
    /// current tenant id, and today's date converted to a Nepali date string as the default drop
    /// date. With no detail entries, the (short) cast of a null value throws
    /// InvalidOperationException; the general catch then shows the message and keeps the dialog
    /// closed.
    /// </summary>
    private async Task ShowStudentUpdateDialogAsync()
    {
        try
        {
            UpdateStudentStatus = new()
            {
                StudentID = Id,
                YearId = (short)StudentDetails?.FirstOrDefault()?.AYearId,
                TenantId = await TenantService.GetTenantIdAsync().ConfigureAwait(false),
                DropDate = DateTime.Now.ToNepaliDate().ToString(),
                IsActive = StudentDetails?.FirstOrDefault()?.IsActive,
                Reason = StudentDetails?.FirstOrDefault()?.Reason
            };

            ShowUpdateStatusDialog = true;
            // Not awaited. It schedules a re-render on the renderer's context, because the awaits
            // above used ConfigureAwait(false).
            InvokeAsync(StateHasChanged);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
            ShowUpdateStatusDialog = false;
        }
    }

    /// <summary>
    /// A false status means cancel and only closes the dialog. On a successful update the dialog
    /// closes and the record is reloaded; a failed response leaves the dialog open and shows the
    /// server message.
    /// </summary>
    private async Task HandleUpdateStatusDialogSubmitAsync(bool status)
    {
        try
        {
            if (!status)
            {
                ShowUpdateStatusDialog = false;
                return;
            }

            var response = await StudentInfoesClient.UpdateStudentStatusAsync(UpdateStudentStatus).ConfigureAwait(false);

            if (response.IsSuccess)
            {
                ToastService.ShowSuccess("Status update successfully!");
                ShowUpdateStatusDialog = false;
                await LoadStudentData().ConfigureAwait(false);
            }
            else
            {
                ToastService.ShowError(response.Message);
            }
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Requires UpdateStudentStatus to have been built by ShowStudentUpdateDialogAsync first,
    /// otherwise this throws NullReferenceException.
    /// </summary>
    protected void DropDateSelected(string dropDate)
    {
        UpdateStudentStatus.DropDate = dropDate;
    }

    /// <summary>
    /// Only page 1 triggers a new key; any other page number leaves the key unchanged.
    /// </summary>
    private void RefreshStudentTransaction(int selectedPage)
    {
        if (selectedPage == 1)
            StudentTransactionRefreshKey = Guid.NewGuid().ToString();
    }

    /// <summary>
    /// async void event handler, so every exception must be caught inside, which both catch blocks
    /// do. Only the first of the selected files is used. GetMultipleFiles throws if more than 10
    /// files are selected, and OpenReadStream throws once the stream exceeds 10240000 bytes.
    /// </summary>
    private async void UploadProfilePictureAsync(InputFileChangeEventArgs e)
    {
        try
        {
            ShowProfilePictureSpinner = true;

            int maxFileSize = 10240000;
            var file = e.GetMultipleFiles(10).FirstOrDefault();
            var dataContext = new MultipartFormDataContent();

            // The file part has no null check, so with no file selected this line throws and the
            // general catch reports it.
            var fileContent = new StreamContent(file.OpenReadStream(maxFileSize));
            fileContent.Headers.ContentType = new MediaTypeHeaderValue(file.ContentType);
            // The form field name is sent with quotes as "files". The server reads the file from
            // that field and the JSON request from "uploadRequest".
            dataContext.Add(fileContent, "\"files\"", file.Name);

            DtoForFileUpload uploadRequest = new()
            {
                RequestFor = FileRequestFor.StudentProfilePicture,
                SubRequestType = FileSubRequestType.OriginalImage,
                Value = Id.ToString()
            };

            // Serialize uploadRequest to JSON and add it to form data context
            dataContext.Add(new StringContent(JsonSerializer.Serialize(uploadRequest)), "uploadRequest");

            var response = await StorageClient.UploadFileAsync(dataContext).ConfigureAwait(false);
            if (response.IsSuccess)
            {
                if (!string.IsNullOrWhiteSpace(ExistingProfilePicture))
                {
                    // Fire-and-forget: the delete is not awaited, so the success toast is not
                    // delayed, and any failure of the delete is never observed.
                    _ = Task.Run(async () =>
                    {
                        await StorageClient.DeleteStudentOldImagesAsync(ExistingProfilePicture, Id);
                    });
                }

                // Stores only the relative path. For example, a MediaUrl of base URL + "S_5.jpg"
                // leaves Photo as "S_5.jpg", and GetProfilePictureUrl then rebuilds the full URL
                // from it.
                StudentMain.Photo = response?.MediaUrl.Replace(ScomsConfig.StudentProfilePictureBaseUrl, "");
                GetProfilePictureUrl();
                InvokeAsync(StateHasChanged);
                ToastService.ShowSuccess("Profile Image upload successfully!");
            }
            else
                ToastService.ShowError(response.Message);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Runs after success or failure, so the spinner is always cleared and the page
            // re-rendered.
            ShowProfilePictureSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Uploads a camera capture passed as a data URL, for example "data:image/jpeg;base64,AAAA",
    /// where the text after the first comma is decoded as base64. The upload is always sent as JPEG
    /// named S_{Id}.jpg, so Id 12 gives S_12.jpg. The upload, old-image deletion and URL refresh
    /// follow the same steps as UploadProfilePictureAsync.
    /// </summary>
    private async Task OnCaptureAsync(string fileUrl)
    {
        try
        {
            ShowProfilePictureSpinner = true;
            var bytes = Convert.FromBase64String(fileUrl.Split(',')[1]);
            var dataContext = new MultipartFormDataContent();

            var fileContent = new StreamContent(new MemoryStream(bytes));

            fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse("image/jpeg");
            dataContext.Add(fileContent, "\"files\"", @"S_" + Id.ToString() + @".jpg");

            DtoForFileUpload uploadRequest = new()
            {
                RequestFor = FileRequestFor.StudentProfilePicture,
                SubRequestType = FileSubRequestType.OriginalImage,
                Value = Id.ToString()
            };

            // Serialize uploadRequest to JSON and add it to form data context
            dataContext.Add(new StringContent(JsonSerializer.Serialize(uploadRequest)), "uploadRequest");

            var response = await StorageClient.UploadFileAsync(dataContext).ConfigureAwait(false);
            if (response.IsSuccess)
            {
                if (!string.IsNullOrWhiteSpace(ExistingProfilePicture))
                {
                    _ = Task.Run(async () =>
                    {
                        await StorageClient.DeleteStudentOldImagesAsync(ExistingProfilePicture, Id);
                    });
                }

                StudentMain.Photo = response?.MediaUrl.Replace(ScomsConfig.StudentProfilePictureBaseUrl, "");
                GetProfilePictureUrl();
                InvokeAsync(StateHasChanged);
                ToastService.ShowSuccess("Profile Image upload successfully!");
            }
            else
                ToastService.ShowError(response.Message);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowProfilePictureSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    private static string GetExtentation(string url)
    {
        var uri = new Uri(url);
        var fileName = Path.GetFileName(uri.AbsolutePath);
        var val = Path.GetExtension(fileName);
        return val?.ToLowerInvariant();
    }

    /// <summary>
    /// Sets ProfilePicture as well as returning it. The base URL is prepended only when Photo is
    /// not blank.
    /// </summary>
    private string GetProfilePictureUrl()
    {
        ProfilePicture = string.IsNullOrWhiteSpace(StudentMain.Photo) ? "" : ScomsConfig.StudentProfilePictureBaseUrl + StudentMain?.Photo;
        return ProfilePicture!;
    }
    private void OnBalanceAmountRefresh(double balance) => Balance = balance;

    /// <summary>
    /// Opens the SMS dialog for one recipient. The title includes the given name, for example "Send
    /// SMS to Ram".
    /// </summary>
    private void OpenSmsDialog(string mobileNo, string name)
    {
        ShowSmsEntryDialog = true;
        PhoneNumbers.Clear();
        PhoneNumbers.Add(mobileNo);
        SmsDialogTitle = $"Send SMS to {name}";
    }

    /// <summary>
    /// The id is stored in the state container before navigating, so the parent profile page can
    /// read "parentId" when it initializes.
    /// </summary>
    private async Task GoToParentProfileAsync(int parentId)
    {
        await ContainerService.SetValueAsync("parentId", parentId.ToString()).ConfigureAwait(false);
        NavigationManager.NavigateTo(MenuService.GetApplicationAndMainMenuUrl("students", "parentProfile"));
    }

    /// <summary>
    /// ParentMerge must already exist, because its DestinationParentId is set first. An id of 0 or
    /// less clears DestinationParent and hides the details without calling the server; a positive
    /// id fetches that parent together with their students.
    /// </summary>
    private async Task LoadDestinationParentAsync(int parentId)
    {
        try
        {
            ParentMerge.DestinationParentId = parentId;
            ShowDestinationParentDetails = parentId > 0;
            ShowDestinationParentSpinner = true;
            DestinationParent = parentId > 0 ? await ParentClient.ParentWithStudentsProfileAsync(parentId).ConfigureAwait(false) : null;
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowDestinationParentSpinner = false;
        }
    }

    /// <summary>
    /// Looks up the stored transaction by its reference, then asks the payment service to validate
    /// it using the configured merchant and app ids. The merchant id string must parse as an int,
    /// or Convert.ToInt32 throws.
    /// </summary>
    private async Task OnlinePaymentSubmitAsync(string transactionId)
    {
        try
        {
            ShowPaymentSpinner = true;
            var transaction = await PaymentClient.GetPaymentTransactionAsync(transactionId).ConfigureAwait(false);
            var response = await PaymentClient.PaymentValidationAsync(new PaymentValidationRequestDto
            {
                MerchantId = Convert.ToInt32(ScomsConfig.PgMerchantId),
                AppId = ScomsConfig.PgAppId,
                ReferenceId = transactionId,
                TxnAmt = (int)(transaction.Amount * 100)
            }).ConfigureAwait(false);
            if (response.IsSuccess)
            {
                ToastService.ShowSuccess("Payment successful!");
                // A receipt is printed, and its reprint state updated, only when the response
                // carries intimation info; a success without it shows just the toast.
                if (response.IntimationInfo is not null)
                {
                    await PrintReceipt(response).ConfigureAwait(false);
                    UpdateReceiptRePrint(response);
                }
            }
            else
                ToastService.ShowError(response.Message);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowPaymentSpinner = false;
        }
    }

    /// <summary>
    /// Resolves a type by its full name "type.componentName". It first tries to load assemblies
    /// named by that string and then by each shorter dotted prefix, stopping at the first that
    /// loads. For "A.B" and "C" it tries "A.B.C", then "A.B", but never "A", since the loop stops
    /// once no dot is left. IOException, which includes FileNotFoundException, is swallowed. It
    /// then searches every loaded assembly and returns null if none defines the type.
    /// </summary>
    private static Type GetType(string type, string componentName)
    {
        string typeName = $"{type}.{componentName}";
        for (var name = typeName; name.Contains('.'); name = name[..name.LastIndexOf('.')])
            try { System.Reflection.Assembly.Load(name); break; } catch (IOException) { }
        return AppDomain.CurrentDomain.GetAssemblies()
            .Select(assembly => assembly.GetType(typeName))
            .FirstOrDefault(type => type != null);
    }
    #endregion - [Events] -
}
