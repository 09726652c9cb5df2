/*
 * Holds process-wide configuration and session values as settable static members of one static
 * class, plus small types that group related settings. Because every member is static, all readers
 * and writers share one copy for the whole process, so a value assigned in one place is seen
 * everywhere. Nothing here loads or validates values. Nullable members stay null and value-type
 * members stay at their defaults until something assigns them, except the few with initializers.
 * The classes after ScomsConfig are plain property bags that ScomsConfig exposes as single
 * instances.
 */
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared.Dtos;

namespace Allevik.Scoms.Shared;

public static class ScomsConfig
{
    /// <summary>
    /// StudentStatus is a plain list of strings, while StudentStatusList is a string-to-string
    /// dictionary, so code needing a lookup by key must use the dictionary.
    /// </summary>
    public static List<string>? StudentStatus { get; set; }
    public static Dictionary<string, string>? StudentStatusList { get; set; }
    public static Dictionary<string, string>? StaffAttendanceStatusList { get; set; }
    public static List<string>? Dsbr { get; set; }
    public static List<string>? WeekDays { get; set; }
    public static string? StudentProfilePictureBaseUrl { get; set; }
    public static string? EmployeeProfilePictureBaseUrl { get; set; }

    public static OfficeType? OfficeTypes { get; set; }
    /// <summary>
    /// This is a plain int, so it reads 0 rather than null until assigned.
    /// </summary>
    public static int SchoolDays { get; set; }

    public static Dictionary<string, bool>? PassedBy { get; set; }
    public static Dictionary<string, bool>? AttendanceDerived { get; set; }
    public static ColorPalette? DefaultColorPalette { get; set; }
    public static ColorPalette? ColorPalette { get; set; }

    /// <summary>
    /// This is a public field, not a property, and it starts with four entries mapping each
    /// lowercase key to its capitalized display label, for example "pie" to "Pie". The dictionary
    /// is shared and mutable, so adding or removing an entry changes it for every caller.
    /// </summary>
    public static Dictionary<string, string> ChartTypes = new Dictionary<string, string>
    {
        { "bar", "Bar" },
        { "line", "Line" },
        { "pie", "Pie" },
        { "doughnut", "Doughnut" }
    };

    public static DtoForScomsClientRegister? ClientInfo { get; set; }
    public static List<string>? UserRoles { get; set; }
    public static bool EnableInProd { get; set; } = false;
    /// <summary>
    /// This is a non-nullable enum, so before assignment it holds the enum's zero value rather than
    /// null.
    /// </summary>
    public static DeviceTypes DeviceType { get; set; }
    public static string? DeviceToken { get; set; }
    public static string? Os { get; set; }
    public static string? AppName { get; set; }
    public static string? AppVersion { get; set; }
    public static string? PackageName { get; set; }
    public static short UserYear { get; set; }
    /// <summary>
    /// The explicit 0 matches the default for short, so an unassigned office id and an assigned
    /// zero cannot be told apart.
    /// </summary>
    public static short OfficeId { get; set; } = 0;
    public static short VOfficeId { get; set; }
    public static short IOfficeId { get; set; }
    public static short FiscalYearId { get; set; }
    public static string? CurrentProductId { get; set; }
    public static string? Background { get; set; }
    public static int DefaultTemplateFontSize { get; set; }
    public static int MaxRetryCount { get; set; }
    public static int IdleTimeout { get; set; }
    public static int SessionTimeout { get; set; }
    public static AlertComponentDto? AlertComponent { get; set; }
    public static List<string>? Carousels { get; set; }
    /// <summary>
    /// The type is non-nullable, but the initializer is null!, so the property holds null until
    /// something assigns it. Anything that enumerates it before then throws a
    /// NullReferenceException.
    /// </summary>
    public static List<string> RestrictedRoles { get; set; } = null!;
    public static bool HasUnRead { get; set; } = false;
    public static bool EnableScreenLogOff { get; set; }
    public static bool EnableBackDateEntry { get; set; }
    public static string? ProductIcon { get; set; }
    public static string? DevTenantId { get; set; }
    public static string? GarvirioTenantId { get; set; }
    public static string? FenleliaDevTenantId { get; set; }
    public static string? AllevikTenantId { get; set; }
    public static int AllevikOfficeId { get; set; }
    public static int AllevikStaffId { get; set; }
    public static string? AllevikPanNo { get; set; }
    public static bool ResetMonthListFromLocalStorage { get; set; }
    public static List<string>? ImageExtensions { get; set; }
    public static bool UseServerStorageInMobileForExport { get; set; }
    public static List<string>? GradientDirection { get; set; }
    public static string? SmsBaseUrl { get; set; }
    public static string? LoginLogoUrl { get; set; }
    public static FakeDataForTemplateDesign? FakeDataForTemplateDesign { get; set; }
    public static int DefaultScannerHeight { get; set; }
    public static int DefaultScannerWidth { get; set; }
    public static List<AppUpdateInfoDto>? AppUpdateInfos { get; set; }
    /// <summary>
    /// This starts as an empty list rather than null, so callers can enumerate it before any
    /// permissions are loaded.
    /// </summary>
    public static List<OfficeApplicationsPermission> OfficeApplicationsPermissions { get; set; } = [];
    /// <summary>
    /// This is preset with three role names. A List&lt;string&gt; Contains check against it uses
    /// case-sensitive string equality, so any role string compared with it must match the spelling
    /// and case exactly.
    /// </summary>
    public static List<string> PrivilagedRoles { get; set; } = ["Super Admin", "Orgn Admin", "School Admin"];
    public static List<string>? CurrencySymbols { get; set; }
    public static string? ClientLogoUrlForDialog { get; set; }

    public static bool IsMobileDevice { get; set; }
    public static List<string>? TenantIdsToRestrictStudentCropping { get; set; }
    public static List<string>? TenantIdsToAllowAlphaNumericPanNo { get; set; }
    public static List<string>? TenantIdsForReverseAddress { get; set; }
    public static string? ConnectIpsLoginUrl { get; set; }
    public static List<string>? TenantsToRemoveInvoiceRangeSelection { get; set; }
    public static List<string>? TenantsToRestrictInventoryAppInsights { get; set; }
    /// <summary>
    /// Each string key maps to an int duration, and the dictionary is null until assigned.
    /// </summary>
    public static Dictionary<string, int>? MeetingDurationList { get; set; }
    public static Products? Products { get; set; }
    public static BankInfo? AllevikBankInfo { get; set; }
    public static int CashAcId { get; set; }
    public static string? PgAppId { get; set; }
    public static string? PgAppName { get; set; }
    public static string? PgMerchantId { get; set; }
    public static int BarcodeLength { get; set; }
    public static ManageHead? ManageHead { get; set; }
    public static double BarcodeWidth { get; set; }
    public static double BarcodeHeight { get; set; }
    public static double DefaultLat { get; set; }
    public static double DefaultLng { get; set; }
    public static decimal DefaultSubscriptionRate { get; set; }
    public static bool EnableDynamicBackground { get; set; }
    public static bool EnableParentRegistrationOnLoginPage { get; set; } = false;
    public static string? UserName { get; set; }
    public static string? OfficeCode { get; set; }
    public static string? VOfficeCode { get; set; }
    public static string? DefaultUserImage { get; set; }
    public static bool IsDues { get; set; }
    public static bool AutoPost { get; set; }
    public static bool EnableBaseUrl { get; set; }
    public static bool EnableLogoGeneration { get; set; }

}

/// <summary>
/// Holds one integer for School and one for College, and ScomsConfig exposes one instance of it
/// through OfficeTypes.
/// </summary>
public class OfficeType
{
    public int School { get; set; }
    public int College { get; set; }

}
/// <summary>
/// Holds one sample DTO per template kind. List-shaped templates such as dues reminders, employee
/// birthday cards, sales invoices and performas take lists, and Invoice and Receipt share the same
/// DTO type. Every member is nullable, so a template with no sample set reads null.
/// </summary>
public class FakeDataForTemplateDesign
{
    public DtoForIdCard? IdCard { get; set; }
    public DtoForStudentInfoDisplayInDashboard? BusCard { get; set; }
    public BirthdayDto? BirthdayCard { get; set; }
    public DtoForAdmitCard? AdmitCard { get; set; }
    public ExamRoutineForPdfDto? ExamRoutine { get; set; }
    public StaffIdCardDto? StaffIdCard { get; set; }
    public CertificateDto? Certificate { get; set; }
    public CYRODEX.Shared.Accounting.VoucherSaveDto? Voucher { get; set; }
    public ResultDto? Result { get; set; }
    public List<DtoForStudentDuesList>? DuesReminder { get; set; }
    public List<CYRODEX.Shared.HRM.StaffMainDto>? EmployeeBirthdayCard { get; set; }
    public List<PrintSalesDto>? SalesInvoice { get; set; }
    public List<PrintPerformaDto>? Performa { get; set; }
    public DtoForIntimationInfo? Invoice { get; set; }
    public DtoForIntimationInfo? Receipt { get; set; }
}

/// <summary>
/// Groups four product id strings, each null until assigned. These are kept separate from
/// ScomsConfig.CurrentProductId.
/// </summary>
public class Products
{
    public string? AimsProductId { get; set; }
    public string? ScomsErpProductId { get; set; }
    public string? FinavisionProductId { get; set; }
    public string? QimsProductId { get; set; }
}

/// <summary>
/// Groups two nullable strings, one for Customer and one for Supplier, and ScomsConfig exposes them
/// through ManageHead.
/// </summary>
public class ManageHead
{
    public string? Customer { get; set; }
    public string? Supplier { get; set; }
}
