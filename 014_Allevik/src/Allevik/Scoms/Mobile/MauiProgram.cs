/*
 * Builds the .NET MAUI app host for a Blazor WebView client. It registers the root App, barcode
 * reading, the community toolkit and a font, then fills the dependency-injection container and a
 * large set of static configuration values before building. Settings come from an appsettings.json
 * embedded in the assembly, are merged into the builder's configuration, and are then copied into
 * the static ScomsConfig and ScomsMobileConfig holders, which other code reads without going
 * through DI. The last step is a blocking server call that picks this app's client record and may
 * override branding values, so it must run after AppName and EnableDynamicBackground are set.
 */
using Blazored.LocalStorage;
using Blazored.SessionStorage;
using CommunityToolkit.Maui;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.Dashboard;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Client.Interface.Notification;
using CYRODEX.Client.Interface.OnBoarding;
using CYRODEX.Client.Interface.Search;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Client.Services;
using CYRODEX.Client.Services.Accounting;
using CYRODEX.Client.Services.Auth;
using CYRODEX.Client.Services.Dashboard;
using CYRODEX.Client.Services.Examination;
using CYRODEX.Client.Services.General;
using CYRODEX.Client.Services.HRM;
using CYRODEX.Client.Services.Notification;
using CYRODEX.Client.Services.OnBoarding;
using CYRODEX.Client.Services.Search;
using CYRODEX.Client.Services.Students;
using CYRODEX.UI.Components.Extensions;
using Allevik.Scoms.Mobile.Config;
using Allevik.Scoms.Mobile.State;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.AppInsights;
using Allevik.Scoms.Shared.Interface.BusTracker;
using Allevik.Scoms.Shared.Interface.ClientInfoDetector;
using Allevik.Scoms.Shared.Interface.Conversation;
using Allevik.Scoms.Shared.Interface.Documentation;
using Allevik.Scoms.Shared.Interface.Library;
using Allevik.Scoms.Shared.Interface.Map;
using Allevik.Scoms.Shared.Interface.Meeting;
using Allevik.Scoms.Shared.Interface.Pos;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Shared.Services.AppInsights;
using Allevik.Scoms.Shared.Services.BusTracker;
using Allevik.Scoms.Shared.Services.ClientInfoDetector;
using Allevik.Scoms.Shared.Services.Conversation;
using Allevik.Scoms.Shared.Services.Documentation;
using Allevik.Scoms.Shared.Services.Library;
using Allevik.Scoms.Shared.Services.Map;
using Allevik.Scoms.Shared.Services.Meeting;
using Allevik.Scoms.Shared.Services.Pos;
using System.Text.Json;
using ZXing.Net.Maui.Controls;
using ApplicationInsights = Allevik.Scoms.Shared.Services.AppInsights.ApplicationInsights;
using BookClient = Allevik.Scoms.Shared.Services.Library.BookClient;
using BookFlowClient = Allevik.Scoms.Shared.Services.Library.BookFlowClient;
using BusTrackerService = Allevik.Scoms.Shared.Services.BusTracker.BusTrackerService;
using HttpClientHelper = Allevik.Scoms.Shared.Services.HttpClientHelper;
using ConversationService = Allevik.Scoms.Shared.Services.Conversation.ConversationService;
using DocumentClient = Allevik.Scoms.Shared.Services.Documentation.DocumentClient;
using GpsDeviceClient = Allevik.Scoms.Shared.Services.BusTracker.GpsDeviceClient;
using IBookClient = Allevik.Scoms.Shared.Interface.Library.IBookClient;
using IBookFlowClient = Allevik.Scoms.Shared.Interface.Library.IBookFlowClient;
using IBusTrackerService = Allevik.Scoms.Shared.Interface.BusTracker.IBusTrackerService;
using IConversationService = Allevik.Scoms.Shared.Interface.Conversation.IConversationService;
using IDocumentClient = Allevik.Scoms.Shared.Interface.Documentation.IDocumentClient;
using IGpsDeviceClient = Allevik.Scoms.Shared.Interface.BusTracker.IGpsDeviceClient;
using IIndividualBookClient = Allevik.Scoms.Shared.Interface.Library.IIndividualBookClient;
using ILessonPlanClient = Allevik.Scoms.Shared.Interface.Documentation.ILessonPlanClient;
using IZoomAppService = Allevik.Scoms.Shared.Interface.Meeting.IZoomAppService;
using IAuthorClient = Allevik.Scoms.Shared.Interface.Library.IAuthorClient;
using IEditorClient = Allevik.Scoms.Shared.Interface.Library.IEditorClient;
using ICustomersClient = CYRODEX.Client.Interface.Accounting.ICustomersClient;
using IBookCategoryClient = Allevik.Scoms.Shared.Interface.Library.IBookCategoryClient;
using ILanguageClient = Allevik.Scoms.Shared.Interface.Library.ILanguageClient;
using IPublisherClient = Allevik.Scoms.Shared.Interface.Library.IPublisherClient;
using ISectorClient = Allevik.Scoms.Shared.Interface.Library.ISectorClient;
using ISubSectorClient = Allevik.Scoms.Shared.Interface.Library.ISubSectorClient;
using IBookDetailClient = Allevik.Scoms.Shared.Interface.Library.IBookDetailClient;
using IBookRequestClient = Allevik.Scoms.Shared.Interface.Library.IBookRequestClient;
using ILibraryOverviewClient = Allevik.Scoms.Shared.Interface.Library.ILibraryOverviewClient;
using ItemsCategoryClient = Allevik.Scoms.Shared.Services.Pos.ItemsCategoryClient;
using IItemsCategoryClient = Allevik.Scoms.Shared.Interface.Pos.IItemsCategoryClient;
using IItemsSubCategoryClient = Allevik.Scoms.Shared.Interface.Pos.IItemsSubCategoryClient;
using ItemsSubCategoryClient = Allevik.Scoms.Shared.Services.Pos.ItemsSubCategoryClient;
using CalenderClient = CYRODEX.Client.Services.General.CalenderClient;
using IActivityClient = CYRODEX.Client.Interface.Students.IActivityClient;
using IAssignmentClient = CYRODEX.Client.Interface.General.IAssignmentClient;
using ICalenderClient = CYRODEX.Client.Interface.General.ICalenderClient;
using IOfficeCalendarClient = CYRODEX.Client.Interface.General.IOfficeCalendarClient;
using ITenantService = CYRODEX.Client.Interface.ITenantService;
using ItemClient = Allevik.Scoms.Shared.Services.Pos.ItemClient;
using ItemsRateClient = Allevik.Scoms.Shared.Services.Pos.ItemsRateClient;
using ItemsTypeClient = Allevik.Scoms.Shared.Services.Pos.ItemsTypeClient;
using IItemClient = Allevik.Scoms.Shared.Interface.Pos.IItemClient;
using IItemsRateClient = Allevik.Scoms.Shared.Interface.Pos.IItemsRateClient;
using IItemsTypeClient = Allevik.Scoms.Shared.Interface.Pos.IItemsTypeClient;
using HobbiesClient = CYRODEX.Client.Services.General.HobbiesClient;
using IStockClient = Allevik.Scoms.Shared.Interface.Pos.IStockClient;
using StockClient = Allevik.Scoms.Shared.Services.Pos.StockClient;
using ISearchClient = CYRODEX.Client.Interface.Search.ISearchClient;
using IStudentOnBoardingClient = CYRODEX.Client.Interface.OnBoarding.IStudentOnBoardingClient;
using ITransactionClient = CYRODEX.Client.Interface.Students.ITransactionClient;
using IUnitClient = Allevik.Scoms.Shared.Interface.Pos.IUnitClient;
using SchoolAttendanceClient = CYRODEX.Client.Services.Examination.SchoolAttendanceClient;
using StudentOnBoardingClient = CYRODEX.Client.Services.OnBoarding.StudentOnBoardingClient;
using TransactionClient = CYRODEX.Client.Services.Students.TransactionClient;
using UnitClient = Allevik.Scoms.Shared.Services.Pos.UnitClient;

namespace Allevik.Scoms.Mobile;

/// <summary>
/// Static entry point that the MAUI platform bootstraps call to get the configured MauiApp; it
/// keeps no state of its own, and everything it sets lives in the container or in the static config
/// holders.
/// </summary>
public static class MauiProgram
{
	/// <summary>
	/// Returns the built app. All registrations and static config assignments happen inside
	/// ConfigureServices before Build, because the service collection can no longer be changed once
	/// Build has produced the provider.
	/// </summary>
	public static MauiApp CreateMauiApp()
	{
		// The chained calls register the root App type, the ZXing barcode reader controls and the
		// MAUI Community Toolkit on the same builder that ConfigureServices later fills.
		var builder = MauiApp.CreateBuilder();
		builder
			.UseMauiApp<App>()
			.UseBarcodeReader()
			.UseMauiCommunityToolkit()
			.ConfigureFonts(fonts =>
			{
				// Maps the bundled font file to the alias "OpenSansRegular", which XAML and styles
				// use as the FontFamily value.
				fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
			});

		// Passed as IHostApplicationBuilder so the method only needs Configuration, Services and
		// Environment.
		ConfigureServices(builder);
		// Build seals the registrations; GetClientInfo has already run by now, so its static
		// values are in place before any page is created.
		return builder.Build();
	}

	/// <summary>
	/// Runs in three phases whose order matters: merge the embedded JSON into configuration, copy
	/// settings into static holders, then register services and finally call GetClientInfo, which
	/// reads AppName, ApiBaseAddress and EnableDynamicBackground that earlier steps set.
	/// </summary>
	public static void ConfigureServices(IHostApplicationBuilder builder)
	{
		// Load configuration embedded as a resource
		var assembly = System.Reflection.Assembly.GetExecutingAssembly();
		// The resource name is the default namespace plus the file name, so renaming the file or
		// the namespace changes it; GetManifestResourceStream returns null when no resource has
		// that name.
		using (var stream = assembly.GetManifestResourceStream("Allevik.Scoms.Mobile.appsettings.json"))
		{
			// A separate ConfigurationBuilder is used because the JSON arrives as a stream rather
			// than a file on disk.
			var config = new ConfigurationBuilder()
				.AddJsonStream(stream!)
				.Build();

			// Added as the last configuration source, so any key it holds wins over the same key
			// from sources the builder added earlier.
			builder.Configuration.AddConfiguration(config);
		}

		// The lambda only runs when the MSAL options are first resolved, so it sees the
		// configuration as it stands then, including the embedded JSON merged above.
		builder.Services.AddMsalAuthentication(options =>
		{
			// Copies the "AzureAd" section's keys onto the authentication options by property
			// name; keys that match no property are ignored.
			builder.Configuration.Bind("AzureAd", options.ProviderOptions.Authentication);
		});


		// Registers the services that BlazorWebView needs to host Razor components inside the
		// native page.
		builder.Services.AddMauiBlazorWebView();

		// Adds only the authorization core services; authentication state comes from the
		// AuthStateProvider registered further down.
		builder.Services.AddAuthorizationCore();

		// Local and session storage are registered side by side, so components can choose between
		// values that persist and values kept for the current session.
		builder.Services.AddBlazoredLocalStorage();

		builder.Services.AddBlazoredSessionStorage();

		// Get<T> returns the type's default when the section is missing, so a missing key leaves a
		// static value null for strings and lists, 0 for ints and false for bools, with no error.
		ScomsConfig.CurrentProductId = builder.Configuration.GetSection("CurrentProductId").Get<string>();
		builder.Services.AddScoped<IClientInfoDetector, ClientInfoDetector>();
		builder.Services.AddScoped<IEncryptionService, EncryptionService>();
		// Scoped, so the HttpClient factory below receives the same handler instance that other
		// code resolving RefreshTokenHandler in that scope gets.
		builder.Services.AddScoped<RefreshTokenHandler>();
		builder.Services.AddScoped<DebounceService>();
		// The factory runs once per scope, so each scope gets one HttpClient wrapped around that
		// scope's RefreshTokenHandler.
		builder.Services.AddScoped(sp =>
		{
			// A fresh socket-level handler becomes the innermost stage of the pipeline.
			var handler = new HttpClientHandler();
			var refreshHandler = sp.GetRequiredService<RefreshTokenHandler>();
			// A delegating handler must have its InnerHandler set before the first request is
			// sent; otherwise sending throws InvalidOperationException.
			refreshHandler.InnerHandler = handler;

			// Requests pass first through RefreshTokenHandler and then through HttpClientHandler.
			// Relative request URIs resolve against ApiBaseAddress, and if that key is absent new
			// Uri throws when the HttpClient is resolved, not at startup.
			return new HttpClient(refreshHandler)
			{
				BaseAddress = new Uri(builder.Configuration["ApiBaseAddress"])
			};
		});

		// These static values are written once at startup and shared by every scope for the app's
		// lifetime.
		ScomsConfig.StudentStatus = builder.Configuration.GetSection("StudentStatus").Get<List<string>>();
		ScomsConfig.Dsbr = builder.Configuration.GetSection("Dsbr").Get<List<string>>();
		ScomsConfig.WeekDays = builder.Configuration.GetSection("WeekDays").Get<List<string>>();
		ScomsConfig.StudentStatusList = builder.Configuration.GetSection("StudentStatusList").Get<Dictionary<string, string>>();
		ScomsConfig.OfficeTypes = builder.Configuration.GetSection("OfficeTypes").Get<Shared.OfficeType>();
		// An integer section; a missing key gives 0.
		ScomsConfig.SchoolDays = builder.Configuration.GetSection("SchoolDays").Get<int>();
		ScomsConfig.ColorPalette = builder.Configuration.GetSection("ColorPalette").Get<Shared.ColorPalette>();
		ScomsConfig.PassedBy = builder.Configuration.GetSection("PassedBy").Get<Dictionary<string, bool>>();
		ScomsConfig.ConnectIpsLoginUrl = builder.Configuration.GetSection("ConnectIpsLoginUrl").Get<string>();
		ScomsConfig.AttendanceDerived = builder.Configuration.GetSection("AttendanceDerived").Get<Dictionary<string, bool>>();
		ScomsConfig.DefaultTemplateFontSize = builder.Configuration.GetSection("DefaultTemplateFontSize").Get <int>();
		ScomsConfig.MaxRetryCount = builder.Configuration.GetSection("MaxRetryCount").Get<int>();
		ScomsConfig.IdleTimeout = builder.Configuration.GetSection("IdleTimeout").Get<int>();
		ScomsConfig.RestrictedRoles = builder.Configuration.GetSection("RestrictedRoles").Get<List<string>>();
		ScomsConfig.AlertComponent = builder.Configuration.GetSection("AlertComponent").Get<AlertComponentDto>();
		ScomsConfig.ProductIcon = builder.Configuration.GetSection("ProductIcon").Get<string>();
		ScomsConfig.UseServerStorageInMobileForExport = builder.Configuration.GetSection("UseServerStorageInMobileForExport").Get<bool>();
		ScomsConfig.DevTenantId = builder.Configuration.GetSection("DevTenantId").Get<string>();
		ScomsMobileConfig.DefaultTenantRole = builder.Configuration.GetSection("DefaultTenantRole").Get<List<string>>();
		// Reads the same "ColorPalette" section as ColorPalette but binds a second, separate
		// object. GetClientInfo may replace ColorPalette with server colors, while
		// DefaultColorPalette keeps the configured values.
		ScomsConfig.DefaultColorPalette = builder.Configuration.GetSection("ColorPalette").Get<Shared.ColorPalette>();

		// Used later by GetClientInfo to pick this app's entry from the server's client list, so
		// it must be set before that call.
		ScomsConfig.AppName = Microsoft.Maui.ApplicationModel.AppInfo.Current.Name;
		ScomsConfig.AppVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString();
		ScomsConfig.PackageName = Microsoft.Maui.ApplicationModel.AppInfo.Current.PackageName;

		ScomsMobileConfig.EnableParentProfileEditForMobile = builder.Configuration.GetSection("EnableParentProfileEditForMobile").Get<bool>();
		// GetValue<bool> returns false when the key is absent, so dynamic backgrounds are off
		// unless they are configured.
		ScomsMobileConfig.EnableDynamicBackground = builder.Configuration.GetValue<bool>("EnableDynamicBackground");

		// Load the meeting duration list
		ScomsConfig.MeetingDurationList = builder.Configuration.GetSection("MeetingDurationList").Get<Dictionary<string, int>>();

		// A missing coordinate gives 0.0.
		ScomsConfig.DefaultLat = builder.Configuration.GetValue<double>("DefaultLat");
		ScomsConfig.DefaultLng = builder.Configuration.GetValue<double>("DefaultLng");

		ScomsConfig.ImageExtensions = builder.Configuration.GetSection("ImageExtensions").Get<List<string>>();
		ScomsConfig.CurrencySymbols = builder.Configuration.GetSection("CurrencySymbols").Get<List<string>>();
		ScomsConfig.SmsBaseUrl = builder.Configuration.GetSection("SmsBaseUrl").Get<string>();
		ScomsConfig.TenantIdsToAllowAlphaNumericPanNo = builder.Configuration.GetSection("TenantIdsToAllowAlphaNumericPanNo").Get<List<string>>();
		ScomsConfig.ManageHead = builder.Configuration.GetSection("ManageHead").Get<ManageHead>();
		ScomsConfig.CashAcId = builder.Configuration.GetValue<int>("CashAcId");
		ScomsConfig.BarcodeLength = builder.Configuration.GetValue<int>("BarcodeLength");

		// With dynamic backgrounds off, Background is fixed from config here; with them on, it is
		// left for GetClientInfo, which prefers the server's theme settings.
		if (!ScomsMobileConfig.EnableDynamicBackground)
		{
			ScomsConfig.Background = builder.Configuration.GetSection("Background").Get<string>();
		}

		// Os stores the platform's display name, such as "Android" or "iOS", while DeviceType
		// below stores the matching enum value.
		ScomsConfig.Os = DeviceInfo.Platform.ToString();

		// Ensure the value is valid before assigning it to ScomsConfig.DeviceType
		if (System.Enum.TryParse(DeviceInfo.Platform.ToString(), out CYRODEX.Shared.Enum.DeviceTypes deviceType))
		{
			// TryParse matches member names case-sensitively here, so the platform's string must
			// equal a DeviceTypes member name exactly.
			ScomsConfig.DeviceType = deviceType;
		}
		else
		{
			// On a failed parse DeviceType keeps whatever value it held before; startup continues.
			Console.WriteLine("Unable to determine device type.");
		}

		// TryAddScoped adds a registration only when none exists yet for that type, so an earlier
		// registration of these state holders would be kept.
		builder.Services.TryAddScoped<StateContainerService>();
		builder.Services.TryAddScoped<MenuLoadingState>();
		builder.Services.TryAddScoped<RefreshMasterData>();

		builder.Services.TryAddScoped<SetTitleState>();

		// When several registrations exist for a service type, a single resolve returns the last
		// one added, so this provider is the one components get unless a later line registers
		// another.
		builder.Services.AddScoped<AuthenticationStateProvider, AuthStateProvider>();
		builder.Services.AddScoped<IHttpClientHelper, HttpClientHelper>();
		builder.Services.AddScoped<IAuthService, AuthService>();
		builder.Services.AddScoped<IProductClient, ProductClient>();
		builder.Services.AddScoped<IApplicationClient, ApplicationClient>();
		builder.Services.AddScoped<IClientService, ClientService>();

		builder.Services.AddScoped<ITenantRolesUserClient, TenantRolesUserClient>();
		builder.Services.AddScoped<ITenantRoleClient, TenantRoleClient>();

		builder.Services.AddScoped<IPermissionClient, PermissionClient>();

		builder.Services.AddScoped<IComponentClient, ComponentClient>();
		builder.Services.AddScoped<IReportService, ReportService>();

		builder.Services.AddScoped<ITenantEstimateClient, TenantEstimateClient>();
		builder.Services.AddScoped<ITenantPaymentGatewayConfigurationClient, TenantPaymentGatewayConfigurationClient>();
		builder.Services.AddScoped<ITenantService, TenantService>();
		builder.Services.AddScoped<IYearClient, YearClient>();
		builder.Services.AddScoped<IFiscalYearClient, FiscalYearClient>();
		builder.Services.AddScoped<IAddressClient, AddressClient>();
		builder.Services.AddScoped<IGroupTypeClient, GroupTypeClient>();
		builder.Services.AddScoped<IStudentClassClient, StudentClassClient>();
		builder.Services.AddScoped<IStudentSectionClient, StudentSectionClient>();
		builder.Services.AddScoped<IHouseClient, HouseClient>();

		// Two unrelated IBankClient interfaces exist in different namespaces, so fully qualified
		// names keep this general one apart from the accounting one registered further down.
		builder.Services.AddScoped<CYRODEX.Client.Interface.General.IBankClient, CYRODEX.Client.Services.General.BankClient>();
		builder.Services.AddScoped<IOfficeClient, OfficeClient>();
		builder.Services.AddScoped<IBusStopClient, BusStopClient>();
		builder.Services.AddScoped<IRelationClient, RelationClient>();
		builder.Services.AddScoped<IOccupationClient, OccupationClient>();
		builder.Services.AddScoped<IReligionClient, ReligionClient>();
		builder.Services.AddScoped<INationalityClient, NationalityClient>();
		builder.Services.AddScoped<IStudentCastClient, StudentCastClient>();
		builder.Services.AddScoped<IFreeTypeClient, FreeTypeClient>();
		builder.Services.AddScoped<IHobbiesClient, HobbiesClient>();
		builder.Services.AddScoped<IShiftClient, ShiftClient>();
		builder.Services.AddScoped<IBusRouteClient, BusRouteClient>();

		builder.Services.AddScoped<IUserOfficeClient, UserOfficeClient>();
		builder.Services.AddScoped<IBusRouteStopClient, BusRouteStopClient>();
		builder.Services.AddScoped<IStorageClient, StorageClient>();
		builder.Services.AddScoped<INoteClient, NoteClient>();
		builder.Services.AddScoped<IMonthClient, MonthClient>();
		builder.Services.AddScoped<IMasterDataClient, MasterDataClient>();
		builder.Services.AddScoped<ITemplateClient, TemplateClient>();
		builder.Services.AddScoped<ITemplateDesignClient, TemplateDesignClient>();
		builder.Services.AddScoped<ILevelsClient, LevelsClient>();

		builder.Services.AddScoped<IGroupClient, GroupClient>();
		builder.Services.AddScoped<IScholarshipTypeClient, ScholarshipTypeClient>();
		builder.Services.AddScoped<ILeaveTypeClient, LeaveTypeClient>();
		builder.Services.AddScoped<ILeaveRequestClient, LeaveRequestClient>();

		builder.Services.AddScoped<IStudentInfoesClient, StudentInfoesClient>();
		builder.Services.AddScoped<IAttendanceClient, AttendanceClient>();

		builder.Services.AddScoped<IDashboardClient, DashboardClient>();
		builder.Services.AddScoped<ISearchClient, SearchClient>();
		builder.Services.AddScoped<IParentClient, ParentClient>();
		builder.Services.AddScoped<IParentClient, ParentClient>();

		builder.Services.AddScoped<IStudentOnBoardingClient, StudentOnBoardingClient>();
		builder.Services.AddScoped<IStudentDepositClient, StudentDepositClient>();

		builder.Services.AddScoped<IEmployeeInfoClient, EmployeeInfoClient>();
		builder.Services.AddScoped<IDepartmentClient, DepartmentClient>();
		builder.Services.AddScoped<IDesignationClient, DesignationClient>();
		builder.Services.AddScoped<IEmployeeAttendanceClient, EmployeeAttendanceClient>();
		// This HRM assignment client uses full names because the IAssignmentClient alias at the
		// top of the file points to the general interface.
		builder.Services.AddScoped<CYRODEX.Client.Interface.HRM.IAssignmentClient, CYRODEX.Client.Services.HRM.AssignmentClient>();
		builder.Services.AddScoped<ISalarySetUpClient, SalarySetUpClient>();
		builder.Services.AddScoped<ICompensationsClient, CompensationsClient>();
		builder.Services.AddScoped<IEmployeeScheduleClient, EmployeeScheduleClient>();
		builder.Services.AddScoped<IDocumentsClient, DocumentsClient>();
		builder.Services.AddScoped<ITransactionClient, TransactionClient>();
		builder.Services.AddScoped<IBillingClient, BillingClient>();
		builder.Services.AddScoped<IFeePaymentClient, FeePaymentClient>();
		builder.Services.AddScoped<IIncomeTypeClient, IncomeTypeClient>();

		builder.Services.AddScoped<ICalenderClient, CalenderClient>();
		builder.Services.AddScoped<IOfficeCalendarClient, OfficeCalendarClient>();
		builder.Services.AddScoped<INotificationsClient, NotificationsClient>();
		builder.Services.AddScoped<INoticeService, NoticeService>();

		builder.Services.AddScoped<IActivityClient, ActivityClient>();
		// Through the file's alias, IAssignmentClient here resolves to the general interface,
		// paired with the general implementation written out in full.
		builder.Services.AddScoped<IAssignmentClient, CYRODEX.Client.Services.General.AssignmentClient>();
		builder.Services.AddScoped<IIssueReportClient, IssueReportClient>();
		builder.Services.AddScoped<IFeedbackClient, FeedbackClient>();
		builder.Services.AddScoped<IUserActivityClient, UserActivityClient>();

		builder.Services.AddScoped<IEvaluationService, EvaluationService>();
		builder.Services.AddScoped<ISubjectService, SubjectService>();
		builder.Services.AddScoped<IExamTypeService, ExamTypeService>();
		builder.Services.AddScoped<IClassSubjectService, ClassSubjectService>();
		builder.Services.AddScoped<IMarkProcessingClient, MarkProcessingClient>();
		builder.Services.AddScoped<ISymbolNoClient, SymbolNoClient>();
		builder.Services.AddScoped<ISchoolAttendanceClient, SchoolAttendanceClient>();
		builder.Services.AddScoped<IMarkDerivationClient, MarkDerivationClient>();
		builder.Services.AddScoped<ISubjectSelectionClient, SubjectSelectionClient>();
		builder.Services.AddScoped<IPublishedClient, PublishedClient>();
		builder.Services.AddScoped<IExamRoutineService, ExamRoutineService>();
		builder.Services.AddScoped<IEvaluationSubjectService, EvaluationSubjectService>();
		builder.Services.AddScoped<IExaminationSetupClient, ExaminationSetupClient>();
		builder.Services.AddScoped<CYRODEX.Client.Interface.Examination.IOverviewClient, CYRODEX.Client.Interface.Students.OverviewClient>();
		builder.Services.AddScoped<CYRODEX.Client.Interface.Examination.IOverviewClient, CYRODEX.Client.Interface.Students.OverviewClient>();
		builder.Services.AddScoped<CYRODEX.Client.Interface.HRM.IOverviewClient, CYRODEX.Client.Services.HRM.OverviewClient>();

		builder.Services.AddScoped<IVoucherClient, VoucherClient>();
		builder.Services.AddScoped<IReportClient, ReportClient>();
		// ICustomersClient is aliased to the accounting interface; the implementation is written
		// out in full to choose between clients with the same name.
		builder.Services.AddScoped<ICustomersClient, CYRODEX.Client.Services.Accounting.CustomersClient>();
		builder.Services.AddScoped<IAccTreeClient, AccTreeClient>();
		builder.Services.AddScoped<CYRODEX.Client.Interface.Accounting.IBankClient, CYRODEX.Client.Services.Accounting.BankClient>();

		builder.Services.AddScoped<IBookClient, BookClient>();
		builder.Services.AddScoped<IIndividualBookClient, IndividualBookClient>();
		builder.Services.AddScoped<IBookFlowClient, BookFlowClient>();
		builder.Services.AddScoped<IAuthorClient, AuthorClient>();
		builder.Services.AddScoped<IEditorClient, EditorClient>();
		builder.Services.AddScoped<IBookCategoryClient, BookCategoryClient>();
		builder.Services.AddScoped<ISectorClient, SectorClient>();
		builder.Services.AddScoped<ISubSectorClient, SubSectorClient>();
		builder.Services.AddScoped<ILanguageClient, LanguageClient>();
		builder.Services.AddScoped<IPublisherClient, PublisherClient>();
		builder.Services.AddScoped<ILibraryOverviewClient, LibraryOverviewClient>();
		builder.Services.AddScoped<IBookDetailClient, BookDetailClient>();
		builder.Services.AddScoped<IBookRequestClient, BookRequestClient>();


		builder.Services.AddScoped<IItemsCategoryClient, ItemsCategoryClient>();
		builder.Services.AddScoped<IItemsSubCategoryClient, ItemsSubCategoryClient>();
		builder.Services.AddScoped<IItemsTypeClient, ItemsTypeClient>();
		builder.Services.AddScoped<IItemsRateClient, ItemsRateClient>();
		// Written with the full interface name even though an alias exists; it is the same type
		// that IItemClient names.
		builder.Services.AddScoped<Allevik.Scoms.Shared.Interface.Pos.IItemClient, ItemClient>();
		builder.Services.AddScoped<IStockClient, StockClient>();
		builder.Services.AddScoped<IUnitClient, UnitClient>();
		builder.Services.AddScoped<IPurchaseClient, PurchaseClient>();
		builder.Services.AddScoped<IIssueClient, IssueClient>();
		builder.Services.AddScoped<ISalesClient, SalesClient>();

		builder.Services.AddScoped<IDocumentClient, DocumentClient>();
		builder.Services.AddScoped<ILessonPlanClient, LessonPlanClient>();

		builder.Services.AddScoped<IMeetingService, MeetingService>();
		builder.Services.AddScoped<ITokenService, TokenService>();
		builder.Services.AddScoped<IZoomAppService, ZoomAppService>();

		builder.Services.AddScoped<IConversationService, ConversationService>();

		builder.Services.AddScoped<IPaymentClient, PaymentClient>();

		builder.Services.AddScoped<IBusTrackerService, BusTrackerService>();
		builder.Services.AddScoped<IGpsDeviceClient, GpsDeviceClient>();

		builder.Services.AddScoped<IExportService, ExportService>();
		builder.Services.AddScoped<IPreviewer, Previewer>();

		builder.Services.AddScoped<ICertificateDescriptionsClient, CertificateDescriptionsClient>();
		builder.Services.AddScoped<CYRODEX.Client.Interface.Students.ICertificateClient, CYRODEX.Client.Services.Students.CertificateClient>();

		builder.Services.AddScoped<ILocationSyncService, LocationSyncService>();

		builder.Services.AddScoped<IApplicationInsights, ApplicationInsights>();

		builder.Services.AddScoped<GridColumnsStateHandler>();
		builder.Services.AddScoped<ShortcutService>();
		builder.Services.AddScoped<StaffGridStateHandler>();
		builder.Services.AddScoped<StudentGridStateHandler>();
		builder.Services.AddScoped<DynamicLayoutStateHandler>();
		builder.Services.AddScoped<ISmsService, SmsService>();
		// The Excel file manager is registered by full names and has no alias in this file.
		builder.Services.AddScoped<CYRODEX.Shared.ExcelService.IExcelFileManager, CYRODEX.Shared.ExcelService.ExcelFileManager>();
		builder.Services.AddScoped<ITenantTransactionClient, TenantTransactionClient>();
		builder.Services.AddScoped<IVoucherEvidenceClient, VoucherEvidenceClient>();
		builder.Services.AddScoped<IStaffConfigurationClient, StaffConfigurationClient>();
		builder.Services.AddScoped<IBatchClient, BatchClient>();
		builder.Services.AddScoped<ILeaveConfigurationClient, LeaveConfigurationClient>();
		builder.Services.AddScoped<ITenantIrdCredentialClient, TenantIrdCredentialClient>();
		builder.Services.AddScoped<JsInteropService>();
		builder.Services.AddScoped<AlertStateHandler>();
		builder.Services.AddScoped<IToastService, ToastService>();
		builder.Services.AddScoped<IExaminationSetupValidator, ExaminationSetupValidator>();
		builder.Services.AddScoped<IMasterDataService, MasterDataService>();
		builder.Services.AddScoped<IPaymentQrGenerator, PaymentQrGenerator>();
		// Supplies the WebAssembly host-environment interface with the MAUI environment's name, so
		// code that depends on that interface can still be resolved. It is a single instance
		// created now, not per scope.
		builder.Services.AddSingleton<Microsoft.AspNetCore.Components.WebAssembly.Hosting.IWebAssemblyHostEnvironment>(new AppHostEnvironment(builder.Environment.EnvironmentName));
		builder.Services.AddScoped<IPdfGenerationService, PdfGenerationService>();
		builder.Services.AddScoped<IFileUploadService, FileUploadService>();
		builder.Services.AddScoped<IFiscalYearService, FiscalYearService>();
		builder.Services.AddScoped<IVendorTransactionsClient, VendorTransactionsClient>();
		builder.Services.AddScoped<ISubscriptionClient, SubscriptionClient>();
		builder.Services.AddScoped<IBalanceConfirmationClient, BalanceConfirmationClient>();
		builder.Services.AddScoped<IPerformaClient, PerformaClient>();
		builder.Services.AddScoped<IInventoryCategoryClient, InventoryCategoryClient>();
		builder.Services.AddScoped<IInventoryReportClient, InventoryReportClient>();
		builder.Services.AddScoped<IBorrowingLimitsClient, BorrowingLimitsClient>();
		builder.Services.AddScoped<Allevik.Scoms.Shared.Interface.IssueReport.IIssueReportService, Allevik.Scoms.Shared.Services.IssueReport.IssueReportService>();
		builder.Services.AddScoped<Allevik.Scoms.Shared.Interface.ScreenShare.IScreenShareService, Allevik.Scoms.Shared.Services.ScreenShareService.ScreenShareService>();
		builder.Services.AddScoped<Allevik.Scoms.Shared.Interface.UgcReport.IUgcReportClient, Allevik.Scoms.Shared.Services.UgcReport.UgcReportClient>();
		
		builder.Services.AddScoped<IMapInteropService, MapInteropService>();
		builder.Services.AddScoped<MenuSearchState>();
		builder.Services.AddScoped<BarCodeService>();
		// Called after every explicit registration above; any TryAdd calls it makes leave those
		// registrations as they are.
		builder.Services.AddNEAPESUI();
		// Must come last because it reads AppName, EnableDynamicBackground and ApiBaseAddress, all
		// set earlier in this method.
		GetClientInfo(builder);
	}

	/// <summary>
	/// Fetches the server's client list once at startup and copies the entry for this app into
	/// static branding values: client info, background, login logo, parent-registration flag and
	/// color palette.
	/// </summary>
	static void GetClientInfo(IHostApplicationBuilder builder)
	{
		// With no internet the server lookup is skipped and ClientInfo, LoginLogoUrl and the
		// registration flag keep whatever they held. When EnableDynamicBackground is on,
		// Background is then never set at all, because only the non-dynamic branch in
		// ConfigureServices assigns it.
		if (!Connectivity.NetworkAccess.HasFlag(NetworkAccess.Internet))
		{
			return;
		}
		// Any exception from here on, whether a failed request, a null list or bad color JSON,
		// ends in the catch; values assigned before the failing line stay as assigned.
		try
		{
			// A plain HttpClient is built here because the container does not exist yet, so this
			// call goes out without RefreshTokenHandler in its pipeline.
			var httpClient = new HttpClient();
			httpClient.BaseAddress = new Uri(builder.Configuration["ApiBaseAddress"]);
			// ClientService is built directly rather than resolved, with null for its second
			// constructor argument.
			var clientService = new ClientService(httpClient, null);
			// .Result blocks startup until the list arrives, so the branding values are set before
			// Build returns.
			var result = clientService.ScomsClientListAsync().Result;
			// Case-insensitive match by lowercasing both sides, so an AppName of "Scoms-Parent"
			// matches an entry "scoms-parent". Entries with a null AppName give null, which never
			// equals a string.
			var clientInfo = result.FirstOrDefault(x => x.AppName?.ToLowerInvariant() == ScomsConfig.AppName.ToLowerInvariant());
			if (clientInfo == null)
			{
				// Falls back to the entry named "scoms-dev"; if neither match exists, clientInfo
				// stays null.
				clientInfo = result.FirstOrDefault(x => x.AppName?.ToLowerInvariant() == "scoms-dev");
			}
			// A null here makes the lines below use their fallbacks: the config Background, a null
			// logo URL and registration turned off.
			ScomsConfig.ClientInfo = clientInfo;

			// Background is filled here only when it is dynamic; otherwise it was already read
			// from config in ConfigureServices and must not be overwritten.
			if (ScomsMobileConfig.EnableDynamicBackground)
			{
				// Example: with ThemeSettings null, Background falls back to the "Background"
				// config value, the same one the non-dynamic branch would have used.
				ScomsConfig.Background = ScomsConfig.ClientInfo?.ThemeSettings ?? builder.Configuration.GetSection("Background").Get<string>();
			}
			// Null when no client matched, so the login page has no logo URL from the server.
			ScomsConfig.LoginLogoUrl = ScomsConfig.ClientInfo?.LogoUrl;
			// The ?? false turns off parent registration on the login page when there is no client
			// or the flag is null.
			ScomsConfig.EnableParentRegistrationOnLoginPage = ScomsConfig.ClientInfo?.EnableCreateUser ?? false;

			// Blank or missing color settings keep the ColorPalette read from config in
			// ConfigureServices.
			if (string.IsNullOrWhiteSpace(ScomsConfig.ClientInfo?.ColorConfigs))
			{
				return;
			}
			// With default serializer options, property-name matching is case-sensitive; invalid
			// JSON throws JsonException, which is caught below.
			var colorConfigDto = JsonSerializer.Deserialize<ColorConfigDto>(ScomsConfig.ClientInfo.ColorConfigs);

			// The app bar color reuses Primary. Example: ColorConfigs
			// {"Primary":"#123456","Secondary":"#abcdef"} gives AppBarColor and Primary "#123456"
			// and Secondary "#abcdef". DefaultColorPalette still holds the config colors.
			ScomsConfig.ColorPalette = new ColorPalette
			{
				AppBarColor = colorConfigDto?.Primary,
				Primary = colorConfigDto?.Primary,
				Secondary = colorConfigDto?.Secondary
			};
		}
		catch (Exception)
		{
			// Only ClientInfo is cleared; Background, LoginLogoUrl and the registration flag keep
			// any values set before the exception.
			ScomsConfig.ClientInfo = null;
		}
	}


}
