/*
 * Holds a summary row of one logged request for a dashboard listing; RequestedDate and StatusCode
 * are kept as text while TimeStamp is a DateTime.
 */
namespace CYRODEX.Shared.Dtos.UserActivity
{
    public class DtoForUserActivityDash
    {
        public string Id { get; set; }
        public string MethodName { get; set; }
        public string RequestedBy { get; set; }
        public string RequestedDate { get; set; }
        public string StatusCode { get; set; }
        public string ResponseMessage { get; set; }
        public DateTime TimeStamp { get; set; }
    }
}
