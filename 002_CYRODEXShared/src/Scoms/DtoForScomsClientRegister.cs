/*
 * Carries everything needed to register a client organization: identity, address, contact, login,
 * branding, feature switches, payment and billing settings, and nested tenant configurations and
 * offices. The DataAnnotations attributes drive model validation and display labels. The tenant
 * configuration and office lists start empty, while the payment gateway list starts null.
 */
using System.ComponentModel.DataAnnotations;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Tenant;
using CYRODEX.Shared.Tenants;

namespace CYRODEX.Shared.Scoms;

public class DtoForScomsClientRegister
{
    public Guid OrgnId { get; set; }

    [Required]
    [Display(Name="Organization Type")]
    public OrgnTypes OrgnType { get; set; }

    /// <summary>
    /// Required rejects null and empty text; with MinLength(2), a one-letter name such as "A"
    /// fails.
    /// </summary>
    [MaxLength(200)]
    [MinLength(2)]
    [Required]
    [Display(Name = "Organization Name")]
    public string OrgnName { get; set; }

    [Display(Name = "Country")]
    public int CountryId { get; set; }

    /// <summary>
    /// Optional, since MinLength and MaxLength both pass a null value, but an address that is given
    /// must be 5 to 100 characters long.
    /// </summary>
    [MaxLength(100)]
    [MinLength(5)]
    public string Address { get; set; }

    [MaxLength(100)]
    public string Address2 { get; set; }

    public int StateId { get; set; }

    public int DistrictId{ get; set; }

    [MaxLength(100)]
    public string CityName { get; set; }

    /// <summary>
    /// A null zip code passes; otherwise the length must be 5 to 10, so "4460", with four
    /// characters, fails.
    /// </summary>
    [MaxLength(10)]
    [MinLength(5)]
    [Display(Name = "Zip Code")]
    public string ZipCode { get; set; }

    /// <summary>
    /// Optional; a number that is given must be 9 to 11 characters long and pass the Phone check.
    /// </summary>
    [MaxLength(11)]
    [MinLength(9)]
    [DataType(DataType.PhoneNumber)]
    [Phone]
   public string PhoneNo { get; set; }

    [MaxLength(200)]
    [Required]
    [Display(Name = "Contact Person")]
    public string ContactPerson { get; set; }

    /// <summary>
    /// Required and 10 to 11 characters long, so a 9-character number that PhoneNo accepts fails
    /// here.
    /// </summary>
    [Required]
    [MaxLength(11)]
    [MinLength(10)]
    [DataType(DataType.PhoneNumber)]
    [Display(Name = "Mobile No")]
    [Phone]
    public string CPMobileNo { get; set; }

    [MaxLength(1000)]
    [DataType(DataType.MultilineText)]
    [Display(Name = "Description")]
    public string OrgnDescription { get; set; }

    public bool IsActive { get; set; }

    /// <summary>
    /// Required, with a custom message; EmailAddress then checks the format of a non-empty value.
    /// </summary>
    [MaxLength(200)]
    [Required(ErrorMessage = "Please enter valid email !!!")]
    [EmailAddress]
    public string Email { get; set; }

    [DataType(DataType.Password)]
    public string Password{ get; set; }

    
    /// <summary>
    /// Starts empty, so callers can add to it without a null check.
    /// </summary>
    public List<DtoForTenantConfiguration> TenantConfigurations { get; set; } = new();
    
    public string ShortCode { get; set; }
    public bool ShowShortCode { get; set; }
    
    public string AppName { get; set; }
    public string AWSRootName { get; set; }
    public string LogoUrl { get; set; }

    public bool EnableKhalti { get; set; }
    public bool EnableEsewa { get; set; }
    public string ThemeSettings { get; set; }
    public string AppVersion { get; set; }
    public string AndroidAppUrl { get; set; }
    public string iOSAppUrl { get; set; }
    public bool UseServerSideUserRegistration { get; set; }
    public bool PreventRegisterDropOutStudent { get; set; }
    public bool UseV2Layout { get; set; }
    public bool UseSlider { get; set; }
    public bool ShowAttendanceTime { get; set; }
    public string ProfilePictureBaseUrl { get; set; }
    public bool UseScrollableMenu { get; set; }
    public bool EnableBackDateEntry { get; set; }
    public string ColorConfigs { get; set; }
    public string SmsBaseUrl { get; set; }
    public string SmsToken { get; set; }
    public bool EnableCreateUser { get; set; }
    public bool TransactionsNotification { get; set; }
    public bool AttendanceNotification { get; set; }
    public DateTime ParentModifyDate { get; set; }
    public DateTime ExpiryDate { get; set; }
    public bool SyncStaffAttendance { get; set; }
    public DateTime CreatedDateTime{ get; set; }
    public DateTime UpdatedDateTime { get; set; }
    public double Price { get; set; }
    public bool ViewAllTransactions { get; set; }
    public int NoOfTransactionDays { get; set; }
    public string PgMerchantId { get; set; }
    public string PgAppId { get; set; }
    public string PgAppName { get; set; }
    public string PanNo { get; set; }
    public SubscriptionType Subscription { get; set; }
    public int RefId { get; set; }
    public string IrdRegDate { get; set; }
    public bool EnableIrdBilling { get; set; }
    /// <summary>
    /// Has no initializer, unlike the other two lists, so it is null until assigned.
    /// </summary>
    public List<TenantPaymentGatewayConfiguration> PaymentGatewayGatewayConfigurations { get; set; }
    public string SyncTenant { get; set; }

    public FormattingDirection AddressFormatting { get; set; }

    public List<DtoForTenantOffice> TenantOffices { get; set; } = new();
}
