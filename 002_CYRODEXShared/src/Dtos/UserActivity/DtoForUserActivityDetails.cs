/*
 * Holds the full record of one logged request, adding path, product, user agent and an untyped
 * payload to the summary fields.
 */
namespace CYRODEX.Shared.Dtos.UserActivity
{
    public class DtoForUserActivityDetails
    {
        public string Id { get; set; }
        public string Path { get; set; }
        public string ProductId { get; set; }
        public string UserAgent { get; set; }
        public string MethodName { get; set; }
        public string RequestedBy { get; set; }
        public string RequestedDate { get; set; }
        public string StatusCode { get; set; }
        public string ResponseMessage { get; set; }
        public DateTime TimeStamp { get; set; }
        /// <summary>
        /// Typed as object, so any value fits and its serialized shape follows the runtime type.
        /// </summary>
        public Object Values { get; set; }
    }
}
