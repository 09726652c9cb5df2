namespace Allevik.Scoms.Shared
{
    /// <summary>
    /// Settings related to app theme.
    /// </summary>
    public class ThemeSettings
    {
        /// <summary>
        /// Name of this app which will be displayed in navbar.
        /// </summary>
        public string AppName { get; set; }

        /// <summary>
        /// Theme colors.
        /// </summary>
        public ColorSettings ColorSettings { get; set; }
    }

    /// <summary>
    /// Theme colors.
    /// </summary>
    public class ColorSettings
    {
        /// <summary>
        /// Navbar background color.
        /// </summary>
        public string AppbarBackground { get; set; }

        /// <summary>
        /// Primary color.
        /// </summary>
        public string Primary { get; set; }

        /// <summary>
        /// Secondary color.
        /// </summary>
        public string Secondary { get; set; }

        /// <summary>
        /// Tertiary color.
        /// </summary>
        public string Tertiary { get; set; }

        /// <summary>
        /// Info color.
        /// </summary>
        public string Info { get; set; }

        /// <summary>
        /// Success color.
        /// </summary>
        public string Success { get; set; }

        /// <summary>
        /// Warning color.
        /// </summary>
        public string Warning { get; set; }

        /// <summary>
        /// Error color.
        /// </summary>
        public string Error { get; set; }
    }

    /// <summary>
    /// Apis and baseUrl
    /// </summary>
    public class ApiUrls
    {
        /// <summary>
        /// Gets or sets the authentication API.
        /// </summary>
        /// <value>The authentication API.</value>
        public string AuthApi { get; set; }

        /// <summary>
        /// Gets or sets the billing API.
        /// </summary>
        /// <value>The billing API.</value>
        public string BillingApi { get; set; }

        /// <summary>
        /// Gets or sets the accounting API.
        /// </summary>
        /// <value>The accounting API.</value>
        public string AccountingApi { get; set; }

        /// <summary>
        /// Gets or sets the student information API.
        /// </summary>
        /// <value>The student information API.</value>
        public string StudentInfoApi { get; set; }

        /// <summary>
        /// Gets or sets the general API.
        /// </summary>
        /// <value>The general API.</value>
        public string GeneralApi { get; set; }

        /// <summary>
        /// Gets or sets the notification API.
        /// </summary>
        /// <value>The notification API.</value>
        public string NotificationApi { get; set; }

        /// <summary>
        /// Gets or sets the examination API.
        /// </summary>
        /// <value>The examination API.</value>
        public string ExaminationApi { get; set; }

        /// <summary>
        /// Gets or sets the HRM API.
        /// </summary>
        /// <value>The HRM API.</value>
        public string HrmApi { get; set; }

        /// <summary>
        /// Gets or sets the mobile API.
        /// </summary>
        /// <value>The mobile API.</value>
        public string MobileApi { get; set; }

        /// <summary>
        /// Gets or sets the document API.
        /// </summary>
        /// <value>The document API.</value>
        public string DocumentApi { get; set; }

        /// <summary>
        /// Gets or sets the library API.
        /// </summary>
        /// <value>The library API.</value>
        public string LibraryApi { get; set; }

        /// <summary>
        /// Gets or sets the inventory API.
        /// </summary>
        /// <value>The inventory API.</value>
        public string InventoryApi { get; set; }

        /// <summary>
        /// Gets or sets the BusTrackerApi.
        /// </summary>
        /// <value>The BusTrackerApi.</value>
        public string BusTrackerApi { get; set; }

        /// <summary>
        /// Gets or sets the base URL.
        /// </summary>
        /// <value>The base URL.</value>
        public string BaseUrl { get; set; }
    }
}
