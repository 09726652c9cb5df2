namespace Allevik.Scoms.Mobile.Config;
/// <summary>
/// Holds one settable base address per backend service, each starting with a built-in default so
/// that any property left unassigned still yields a usable address.
/// </summary>
public class ApiUrls
{
    public string AuthApi { get; set; } = "https://auth-api.example/";
    public string BillingApi { get; set; } = "https://billing-api.example";
    public string AccountingApi { get; set; } = "https://accounting-api.example/";
    public string StudentInfoApi { get; set; } = "https://information-api.example/";
    public string GeneralApi { get; set; } = "https://general-api.example/";
    public string NotificationApi { get; set; } = "https://notification-api.example/";
    public string ExaminationApi { get; set; } = "https://examination-api.example/";
    public string HrmApi { get; set; } = "https://hrm-api.example/";
    public string MobileApi { get; set; } = "https://mobile-api.example/";
}
